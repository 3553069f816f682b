/*
 * Shows native alert and confirm dialogs and routes the user's answer back to a C# delegate. Each
 * call creates a uniquely named GameObject carrying a MessageBox, stores the delegate and
 * arguments on it, and passes the object's name and "Callback" to the native function. When the
 * reply reaches Callback, it picks the matching argument, invokes the delegate and destroys the
 * object.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public delegate void OnDelegate(bool flag, object arg);

    [DllImport("__Internal")]
    private static extern void showAlertBox(
        string contents,
        string objName,
        string funName);

    [DllImport("__Internal")]
    private static extern void showConfirmBox(
        string contents,
        string objName,
        string funName);

    public OnDelegate Delegate
    {
        get;
        set;
    }

    public object YesArg
    {
        get;
        set;
    }

    public object NoArg
    {
        get;
        set;
    }

    public static void ShowAlertBox(string contents, OnDelegate yd = null, object arg = null)
    {
        // The GUID suffix keeps each box's name distinct, so concurrent boxes each get their own
        // reply target.
        GameObject go = new GameObject("MessageBox" + Guid.NewGuid());
        MessageBox mb = go.AddComponent<MessageBox>();
        if (mb)
        {
            mb.Delegate = yd;
            mb.YesArg = arg;
            try
            {
                showAlertBox(contents, go.name, "Callback");
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
                // If the native call throws, the object is destroyed here, since nothing else
                // would remove it.
                Destroy(go);
            }
        }
        else
        {
            Destroy(go);
        }
    }

    public static void ShowConfirmBox(string contents, OnDelegate yd, object arg1 = null, object arg2 = null)
    {
        GameObject go = new GameObject("MessageBox" + Guid.NewGuid());
        MessageBox mb = go.AddComponent<MessageBox>();
        if (mb)
        {
            mb.Delegate = yd;
            mb.YesArg = arg1;
            mb.NoArg = arg2;
            try
            {
                showConfirmBox(contents, go.name, "Callback");
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
                Destroy(go);
            }
        }
        else
        {
            Destroy(go);
        }
    }

    public void Callback(string arg)
    {
        if (Delegate != null)
        {
            // A reply other than YES or NO skips the delegate, but the object is still destroyed
            // below.
            if (arg == "YES")
            {
                Delegate(true, YesArg);
            }
            else if (arg == "NO")
            {
                Delegate(false, NoArg);
            }
        }
        Destroy(gameObject);
    }
}
