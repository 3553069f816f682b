/*
 * Declares natively implemented functions that report the device location or local language back
 * to a named GameObject method.
 */
using System.Runtime.InteropServices;

public class Location {

    [DllImport("__Internal")]
    //获取位置信息
    public static extern void getLocation(
        string objName,
        string funName);

    [DllImport("__Internal")]
    //获取本地语言
    public static extern void getLocalLanguage(
        string objName,
        string funName);
}
