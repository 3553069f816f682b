/*
 * Runs the gold purchase dialog, where each of five buttons maps to a product code from 1020 to
 * 1024. A confirm box shows the localized text for that code, and on yes the code is sent with the
 * player id in a property purchase request. A successful reply copies the server's gold and money
 * onto the main player.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuyGoldDialog : MonoBehaviour {
    private const string GOLD_CLOSE = "GOLD_CLOSE";
    private const string GOLD_ONE = "GOLD_ONE";
    private const string GOLD_TWO = "GOLD_TWO";
    private const string GOLD_THREE = "GOLD_THREE";
    private const string GOLD_FOUR = "GOLD_FOUR";
    private const string GOLD_FIVE = "GOLD_FIVE";
    static private Dictionary<string, int> dh;
    private Dictionary<int, string> dText = new Dictionary<int, string>();
	
	// Use this for initialization
	void Awake () {
        GameSupport.RegisterClickedEvent(GOLD_CLOSE, OnClose);
        GameSupport.RegisterClickedEvent(GOLD_ONE, OnBuyGold);
        GameSupport.RegisterClickedEvent(GOLD_TWO, OnBuyGold);
        GameSupport.RegisterClickedEvent(GOLD_THREE, OnBuyGold);
        GameSupport.RegisterClickedEvent(GOLD_FOUR, OnBuyGold);
        GameSupport.RegisterClickedEvent(GOLD_FIVE, OnBuyGold);
        
        // dText needs a key for every code OnBuyGold can pick, or the lookup throws
        // KeyNotFoundException.
        dText.Add(1020, Internationalization.QueryLocalText(10007));
        dText.Add(1021, Internationalization.QueryLocalText(10008));
        dText.Add(1022, Internationalization.QueryLocalText(10009));
        dText.Add(1023, Internationalization.QueryLocalText(10010));
        dText.Add(1024, Internationalization.QueryLocalText(10011));
	}
	
	void OnClose (GameObject goSend)
    {
        Menu.GetMenuSystem().Hide("UIGOLD");
    }
	
	void OnBuyGold(GameObject o)
	{
        // GOLD_ONE and any unmatched name keep 1020.
        int productID = 1020;
		switch(o.name)
		{
			case GOLD_TWO:
				productID = 1021;
				break;
				
			case GOLD_THREE:
				productID = 1022;
				break;
				
			case GOLD_FOUR:
				productID = 1023;
				break;
				
			case GOLD_FIVE:
				productID = 1024;
				break;
		}
        // The code is passed as the confirm box's argument and is unboxed with (int)args in
        // OnBuyGoldConfirm.
        MessageBox.ShowConfirmBox(dText[productID], OnBuyGoldConfirm, productID, null);
	}
    
    void OnBuyGoldConfirm(bool bFlag, object args)
    {
        if( bFlag )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if( player )
            {
                GameSupport.GetHttpSession().RequestBuyProperty(player.ID, (int)args, OnSCBuyGold);
            }       
        }
    }
    
    private void OnSCBuyGold(string msg)
    {
        SCNetBuyProperty sc = HttpProtocl.ConvertObject<SCNetBuyProperty>(msg);
        // A non-zero ret is ignored. Only the Player fields change here; no menu text is set.
        if( sc.ret == 0 )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if( player )
            {
                player.Gold = sc.gold;
                player.Money = sc.money;
            }
        }
    }
}
