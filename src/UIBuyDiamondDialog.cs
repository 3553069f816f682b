/*
 * Runs the diamond store dialog, where six buttons share one handler. It maps the clicked button's
 * name to a store product id and starts a StoreKit purchase through Purchase. The close button
 * hides the UIDIAMOND menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuyDiamondDialog : MonoBehaviour {
    private const string DIAMOND_CLOSE = "DIAMOND_CLOSE";
    private const string DIAMOND_ONE = "DIAMOND_ONE";
    private const string DIAMOND_TWO = "DIAMOND_TWO";
    private const string DIAMOND_THREE = "DIAMOND_THREE";
    private const string DIAMOND_FOUR = "DIAMOND_FOUR";
    private const string DIAMOND_FIVE = "DIAMOND_FIVE";
    private const string DIAMOND_SIX = "DIAMOND_SIX";
    static private Dictionary<string, int> dg;
	
	// Use this for initialization
	void Awake () {
        // Handlers are registered in Awake, so the buttons must exist when the dialog is created.
        GameSupport.RegisterClickedEvent(DIAMOND_CLOSE, OnClose);
        GameSupport.RegisterClickedEvent(DIAMOND_ONE, OnBuyDiamone);
        GameSupport.RegisterClickedEvent(DIAMOND_TWO, OnBuyDiamone);
        GameSupport.RegisterClickedEvent(DIAMOND_THREE, OnBuyDiamone);
        GameSupport.RegisterClickedEvent(DIAMOND_FOUR, OnBuyDiamone);
        GameSupport.RegisterClickedEvent(DIAMOND_FIVE, OnBuyDiamone);
        GameSupport.RegisterClickedEvent(DIAMOND_SIX, OnBuyDiamone);
	}
	
	void OnClose (GameObject goSend)
    {
        Menu.GetMenuSystem().Hide("UIDIAMOND");
    }
	
	void OnBuyDiamone(GameObject o)
	{
		// DIAMOND_ONE has no case and uses this default, as does any button name that matches no
		// case.
		string productID = "com.example.game.diamond_150";
		switch(o.name)
		{
			case DIAMOND_TWO:
				productID = "com.example.game.diamond_460";
				break;
				
			case DIAMOND_THREE:
				productID = "com.example.game.diamond_780";
				break;
				
			case DIAMOND_FOUR:
				productID = "com.example.game.diamond_1800";
				break;
				
			case DIAMOND_FIVE:
				productID = "com.example.game.diamond_4600";
				break;
				
			case DIAMOND_SIX:
				productID = "com.example.game.diamond_9300";
				break;
		}	
		// No callback is passed, so this dialog does nothing after starting the purchase.
		Purchase.sharedInstance().IOSStoreKitBuy(productID);
	}
}
