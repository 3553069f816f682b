/*
 * Declares native functions to send a server URL and id, and to show a web view.
 */
using System.Runtime.InteropServices;

public class PlatformUtils
{
    [DllImport("__Internal")]
    public static extern void setServerIPURL(string ipurl, string pid);

    [DllImport("__Internal")]
    public static extern void showMiniWebView(string webUrl);
}
