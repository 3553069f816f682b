/*
 * Runs the power purchase dialog, where three buttons map to product codes 1001 to 1003. A confirm
 * box shows the localized text for the chosen code, and on yes a property purchase is requested. A
 * successful reply updates gold and money, sets power when the reply's type is 0, and refreshes
 * the menu's power display and the POWERTIME label.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuyPowerDialog : MonoBehaviour {
    private const string POWER_CLOSE = "POWER_CLOSE";
    private const string POWER_ONE = "POWER_ONE";
    private const string POWER_TWO = "POWER_TWO";
    private const string POWER_THREE = "POWER_THREE";
    static private Dictionary<string, int> di;
    private Dictionary<int, string> dText = new Dictionary<int, string>();
	
	// Use this for initialization
	void Awake () {
        GameSupport.RegisterClickedEvent(POWER_CLOSE, OnClose);
        GameSupport.RegisterClickedEvent(POWER_ONE, OnBuyPower);
        GameSupport.RegisterClickedEvent(POWER_TWO, OnBuyPower);
        GameSupport.RegisterClickedEvent(POWER_THREE, OnBuyPower);
        dText.Add(1001, Internationalization.QueryLocalText(10012));
        dText.Add(1002, Internationalization.QueryLocalText(10013));
        dText.Add(1003, Internationalization.QueryLocalText(10014));
	}
	
	void OnClose (GameObject goSend)
    {
        Menu.GetMenuSystem().Hide("UIPOWER");
    }
	
	void OnBuyPower(GameObject o)
	{
        // Each case sets the code for its button, and an unmatched name keeps 1001.
        int productID = 1001;
		switch(o.name)
		{
			case POWER_ONE:
				productID = 1001;
				break;
				
			case POWER_TWO:
				productID = 1002;
				break;
				
			case POWER_THREE:
				productID = 1003;
				break;
		}
        MessageBox.ShowConfirmBox(dText[productID], OnBuyPowerConfirm, productID, null);
	}
    
    void OnBuyPowerConfirm(bool bFlag, object args)
    {
        if( bFlag )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if( player )
            {
                GameSupport.GetHttpSession().RequestBuyProperty(player.ID, (int)args, OnSCBuyPower);
            }       
        }
    }
    
    private void OnSCBuyPower(string msg)
    {
        SCNetBuyProperty sc = HttpProtocl.ConvertObject<SCNetBuyProperty>(msg);
        if( sc.ret == 0 )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if( player )
            {
                player.Gold = sc.gold;
                player.Money = sc.money;
                // Power is taken from sc.val only when type is 0; otherwise the menu shows the
                // current value again.
                if( 0 == sc.type)
                {
                    player.Power = sc.val;
                }
                Menu.GetMenuSystem().SetPower(player.Power);
                GameObject go = GameObject.Find("POWERTIME");
                if( go )
                {
                    // ExtroPower is the amount of power above 6, floored at 0, so power 9 gives 3
                    // and power 4 gives 0. The POWERTIME object must carry a UIPowerLabel.
                    go.GetComponent<UIPowerLabel>().ExtroPower = Mathf.Max(player.Power - 6, 0);
                }
            }
        }
    }
}
