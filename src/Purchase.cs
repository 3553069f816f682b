/*
 * Runs in-app purchases through native StoreKit functions and confirms them with the game server.
 * IOSStoreKitBuy first resends any receipt saved in PlayerPrefs; otherwise it starts a native
 * purchase. BuyComplate_CallBack wraps the returned receipt as JSON, saves it and sends it for
 * verification. OnVerityIap clears the saved receipt, and when the server returns 0 it copies the
 * new gold to the main player and to the GOLD menu text.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Purchase : MonoBehaviour
{
    public const string diamond_150 = "com.jalvolix.Vietnam.diamond_150";
    public const string diamond_460 = "com.jalvolix.Vietnam.diamond_460";
    public const string diamond_780 = "com.jalvolix.Vietnam.diamond_780";
    public const string diamond_1800 = "com.jalvolix.Vietnam.diamond_1800";
    public const string diamond_4600 = "com.jalvolix.Vietnam.diamond_4600";
    public const string diamond_9300 = "com.jalvolix.Vietnam.diamond_9300";

    [DllImport("__Internal")]
    private static extern bool StoreKitIsAvailable();

    [DllImport("__Internal")]
    private static extern void StoreKitBuy(string productName);

    private static Purchase _instance;

    /// <summary>
    /// Lazily creates one persistent StoreKit object, so the component survives scene loads.
    /// </summary>
    public static Purchase sharedInstance()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("StoreKit");
            _instance = go.AddComponent<Purchase>();
            DontDestroyOnLoad(go);
        }

        return _instance;
    }

    public void IOSStoreKitBuy(string product)
    {
        // A non-empty saved receipt means a verification is still pending, so it is retried and no
        // new purchase starts.
        string receipt = PlayerPrefs.GetString("receipt");
        if (receipt != string.Empty)
        {
            VerityIap(receipt);
            return;
        }

        if (StoreKitIsAvailable())
        {
            StoreKitBuy(product);
        }
    }

    private void BuyComplate_CallBack(string result)
    {
        // Doubled braces escape literal braces in string.Format, e.g. result abc gives
        // {"receipt-data":"abc"}.
        string receipt = string.Format("{{\"receipt-data\":\"{0}\"}}", result);

        PlayerPrefs.SetString("receipt", receipt);

        VerityIap(receipt);
    }

    private void VerityIap(string receipt)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            GameSupport.GetHttpSession().RequestVerityIap(player.ID, receipt, 1, OnVerityIap);
        }
    }

    private void OnVerityIap(string msg)
    {
        Debug.Log(msg);

        SCNetVerityIap sc = HttpProtocl.ConvertObject<SCNetVerityIap>(msg);
        PlayerPrefs.SetString("receipt", string.Empty);
        if (sc.ret == 0)
        {
            Debug.Log("=====VerityIap successful=======");
            Player player = GameSupport.GetPlayerManager().GetMain();
            if (player)
            {
                player.Gold = sc.gold;
                Menu.GetMenuSystem().SetText("GOLD", player.Gold);
            }
        }
    }
}
