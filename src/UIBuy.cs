/*
 * Keeps a shopping cart of equipment the main player is wearing but does not own. The cart lives
 * in the static dEquip, keyed by item Type, so it holds at most one item per type. Invaldate
 * rebuilds the list rows, which dChildReg tracks by item ID, and then the gold and money totals
 * after the VIP discount. Paying sends the cart items and any missing suit parts to the server. On
 * success the currencies and bag are updated, the worn equipment is swapped, the cart is emptied
 * and the panel is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBuy : MonoBehaviour {
    private const string BUY_GOLDSUMMAY = "BUY_GOLDSUMMAY";
    private const string BUY_GOLDCONSUME = "BUY_GOLDCONSUME";
    private const string BUY_GOLDREMAIN = "BUY_GOLDREMAIN";
    private const string BUY_MONEYSUMMAY = "BUY_MONEYSUMMAY";
    private const string BUY_MONEYCONSUME = "BUY_MONEYCONSUME";
    private const string BUY_MONEYREMAIN = "BUY_MONEYREMAIN";
    private const string BUY_CLOSE = "BUY_CLOSE";
    private const string BUY_PAY = "BUY_PAY";
    private const string BUY_LIST = "BUY_LIST";
    private const string BUY_VIP = "BUY_VIP";
    private static int Vip;
        
    /// <summary>
    /// This is static, so the cart outlives a single panel instance and the public static methods
    /// can change it without an instance.
    /// </summary>
    private static Dictionary<int, EquipItem> dEquip = new Dictionary<int, EquipItem>();
    private static Dictionary<int, GameObject> dChildReg = new Dictionary<int, GameObject>();
    
	void Awake () {
	    // Each new panel starts with an empty cart. Unity calls OnEnable next, which builds an
	    // empty list before Start fills the cart and rebuilds the list.
	    dEquip.Clear();	
	}
	
	// Use this for initialization
	void Start () {			
        GameSupport.RegisterClickedEvent(BUY_CLOSE, OnBuyClose);	
        GameSupport.RegisterClickedEvent(BUY_PAY,   OnBuyPay);
        
        Player player = GameSupport.GetPlayerManager().GetMain();
        if( player )
        {
            EquipManager em = GameSupport.GetEquipManager();
            if(!em) 
                throw new NullReferenceException();


            // CurEquip is a '|'-separated list of ids; empty entries are skipped, and each other
            // must parse as an int or Convert.ToInt32 throws. Items already owned or that are suits are skipped; the rest
            // go into the cart.
            string[] ary = player.CurEquip.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
            foreach( string val in ary)
            {
                int id = Convert.ToInt32(val);
                if( !player.IsExsit(id) && !em.Suit(id) )
                    AddEquip(em.Query( id ));
            }
            
            Vip = player.Vip;
        } 
        
        Invaldate();
	}
    
    static public void AddEquip( EquipItem item)
    {
        // An item replaces any cart entry of the same Type, so adding a second type-3 item drops
        // the first. Nothing is redrawn here, which is why Start calls Invaldate after its loop.
        if( dEquip.ContainsKey(item.Type))
        {
            dEquip.Remove(item.Type);
        }
        dEquip.Add(item.Type, item);
    }
    
    static public void RemoveEquip(int nType)
    {
        if( dEquip.ContainsKey(nType))
        {
            dEquip.Remove(nType);
        }
        // Removing a type that is not in the cart changes nothing, but the list and totals are
        // rebuilt either way.
        Invaldate();
    }    
    
    void OnDestroy()
    {
        Clearup();
    }
    
    static public void Clearup()
    {
        // Only the row objects are destroyed; the cart in dEquip is kept.
        foreach(var kvp in dChildReg)
        {
           NGUITools.Destroy( kvp.Value );
        }
        dChildReg.Clear();
        Resources.UnloadUnusedAssets();
    }
    
    static public void Invaldate()
    {
        GameObject list = GameObject.Find(BUY_LIST);
        // A missing list object or row prefab throws, so this only works while the buy panel is in
        // the scene.
        if( !list )
            throw new NullReferenceException();
        Clearup();       
        
        GameObject goPrefab = (GameObject)Resources.Load("UIBUYITEM", typeof(GameObject)); 
        if( !goPrefab )
            throw new NullReferenceException();
        
        foreach( var kvp in dEquip )
        {
            GameObject go = NGUITools.AddChild(list.gameObject, goPrefab);
            if( go )
            {
                UIBuyItem item = go.AddComponent<UIBuyItem>();
                if( item )
                {
                    item.Type = kvp.Value.Type;
                    item.Icon = kvp.Value.Icon;
                    item.Name = kvp.Value.Desc;
                    item.Gold = kvp.Value.Price;
                    item.PriceType = kvp.Value.PriceType;
                }
                // Rows are keyed by item ID, so two cart entries with the same ID make Add throw.
                dChildReg.Add(kvp.Value.ID, go);
            }
        }
        Resources.UnloadUnusedAssets();
        
        UIGrid ug = list.GetComponent<UIGrid>();
        if( ug )
        {
            ug.Reposition();
        }
        UIDraggablePanel panel = NGUITools.FindInParents< UIDraggablePanel >(list);
        if( panel )
        {
            panel.ResetPosition();
        }
        
		try
		{
	        // The discount is indexed by player.Vip: 0 pays full price, 1 pays 95% and 2 pays 90%.
	        // Any other Vip throws inside the try and is only logged, after the rows are already
	        // built.
	        float[] fs = { 1.0f, 0.95f, 0.9f};
	        Player player = GameSupport.GetPlayerManager().GetMain();
	        if( player )
	        {
	            int[] nAry = new int[3];
	            // PriceType 1 goes to the gold labels and 0 to the money labels. For example, a
	            // gold total of 250 at Vip 1 becomes floor(237.5) = 237, and with 1000 gold the
	            // labels read 1000, 237 and 763.
	            int nTotal = Consume(1);
	            if ( nTotal > 0)
	            {
	                nTotal = Mathf.FloorToInt(nTotal * fs[ player.Vip ]);
	                // The remaining value is not clamped, so it goes negative when the cart costs
	                // more than the balance.
	                int[] goAry = { player.Gold, nTotal, player.Gold - nTotal };
	                UpdateGold(goAry);
	            } 
	            else
	            {
	                // With nothing of this price type in the cart nothing is spent: the cost
	                // shows 0, the balance and the remaining show what the player has.
	                nAry[0] = nAry[2] = player.Gold;
	                UpdateGold(nAry);
	            }
	            
	            nTotal = Consume(0);
	            if ( nTotal > 0)
	            {
	                nTotal = Mathf.FloorToInt(nTotal * fs[ player.Vip ]);
	                int[] mtAry = { player.Money, nTotal, player.Money - nTotal };
	                UpdateMoney(mtAry);
	            } 
	            else
	            {
	                // nAry[1] is never written, so the cost shows 0 here as well.
	                nAry[0] = nAry[2] = player.Money;
	                UpdateMoney(nAry);
	            }
	            
	            SetRate(fs[player.Vip]);
	        }
		}
		catch(Exception ex)
		{
			Debug.Log(ex.Message);
		}

    }
    
    /// <summary>
    /// Writes the balance, cost and remaining values to the three gold labels in that order. The
    /// array needs at least three entries, and missing labels are skipped.
    /// </summary>
    static public void UpdateGold(int[] aryGold)
    {
        string[] aryLabel = { BUY_GOLDSUMMAY, BUY_GOLDCONSUME, BUY_GOLDREMAIN };
        for( int i = 0; i < aryLabel.Length; i++ )
        {
            GameObject goLabel = GameObject.Find(aryLabel[i]);
            if(goLabel)
            {
                UILabel ula = goLabel.GetComponent<UILabel>();
                if(ula)
                {
                    ula.text = aryGold[i].ToString();
                }
            }
        }
    }
    
    /// <summary>
    /// Uses the same three-entry layout as UpdateGold, for the money labels.
    /// </summary>
    static public void UpdateMoney(int[] aryMoney)
    {
        string[] aryLabel = { BUY_MONEYSUMMAY, BUY_MONEYCONSUME, BUY_MONEYREMAIN };
        for( int i = 0; i < aryLabel.Length; i++ )
        {
            GameObject goLabel = GameObject.Find(aryLabel[i]);
            if(goLabel)
            {
                UILabel ula = goLabel.GetComponent<UILabel>();
                if(ula)
                {
                    ula.text = aryMoney[i].ToString();
                }
            }
        }
    }
    
    /// <summary>
    /// Sums the undiscounted prices of the cart items with the given PriceType; an empty cart or no
    /// match gives 0.
    /// </summary>
    static public int Consume(int nType)
    {
        int nTotal = 0;
        foreach(var kvp in dEquip )
        {
            if(nType == kvp.Value.PriceType)
                nTotal += kvp.Value.Price;
        }
        return nTotal;
    }
    
    static public void SetRate(float fRate)
    {
        GameObject goVip = GameObject.Find(BUY_VIP);
        if( goVip )
        {
            UILabel ula = goVip.GetComponent<UILabel>();
            if(ula)
            {
                string str = Internationalization.QueryLocalText(10064);
                // Only a rate below 1 writes the label, so at Vip 0 the label keeps its existing
                // text. At 0.95 the discount shown is floor(5.00...) = 5, and at 0.9 it is 10.
                if( fRate < 1.0f )
                {
                    ula.text = string.Format(str, Mathf.FloorToInt((1.0f - fRate) * 100.0f));
                }
            }
        }
    }
    	    
    void OnBuyClose(GameObject goSend)
    {
        // The cart is emptied first, so a later OnEnable rebuilds an empty list.
        dEquip.Clear();
        Clearup();
        Menu.GetMenuSystem().Hide("UIBUY");
    }
    
    void OnBuyPay(GameObject goSend)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if( player )
        {
            HttpSession session = GameSupport.GetHttpSession();
            if(!session)
                throw new NullReferenceException();
        
            List<int> eqList = new List<int>();
            foreach( var kvp in dEquip )
            {
                // Suit is split on '|' without dropping empty pieces, so every piece must parse as
                // an int or Convert.ToInt32 throws. Suit parts the player lacks are requested
                // along with the item.
                if(kvp.Value.Suit.Length > 0)
                {
                    string[] ary = kvp.Value.Suit.Split(new char[]{'|'});
                    foreach(string eid in ary)
                    {
                        int nid = Convert.ToInt32(eid);
                        if(!player.IsExsit(nid))
                        {
                            eqList.Add(nid);
                        }
                    }
                }
                
                // The item itself is requested only if the player does not already own it.
                if( !player.IsExsit(kvp.Value.ID))
                {
                    eqList.Add( kvp.Value.ID );
                }
            }
            session.BuyItem(player.ID, eqList, OnBuyPayResult);
        }
    }
    
    
    private void OnBuyPayResult(string text)
    {
        SCNetBuyItem sc = HttpProtocl.ConvertObject<SCNetBuyItem>( text );
        // A non-zero ret leaves the cart and the panel unchanged.
        if( sc.ret == 0 )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if ( player )
            {
                player.Gold = sc.gold;
                player.Money = sc.money;
                Menu.GetMenuSystem().SetText("MONEY", player.Money);
                Menu.GetMenuSystem().SetText("GOLD", player.Gold);
                
                HttpSession session = GameSupport.GetHttpSession();
                // The swap request sends CurEquip, and OnSwapResult applies the curequip the
                // server returns.
                session.SwapEquip(player.ID, player.CurEquip, OnSwapResult);
                foreach( BagItem o in sc.list)
                {
                    player.EquipList.Add(o);
                }
                dEquip.Clear();
                Clearup();
                Menu.GetMenuSystem().Hide("UIBUY");
            }
        }
    }
    
    void OnSwapResult(string text)
    {
        SCNetSwapEquip sc = HttpProtocl.ConvertObject<SCNetSwapEquip>( text );
        if( sc.ret == 0 )
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if ( player )
            {
                Debug.Log(">> old:" + player.Equip);
                // Equip changes only when Apparel accepts the returned equipment string.
                if(player.Apparel(sc.curequip))
                {
                    player.Equip = sc.curequip;
                }
                Debug.Log(">> new:" + player.Equip);
            }
        }
        else
        {
            // A failed swap shows its error code in a yes box.
            Prompt.YesBox(SystemErrorCode.Parameter, sc.ret);
        }
    }
    
    void OnEnable()
    {
        // Invaldate also calls Clearup, so each re-enable rebuilds the rows from the current cart.
        foreach( var kvp in dChildReg )
        {
           NGUITools.Destroy( kvp.Value );
        }
        dChildReg.Clear();
        Invaldate();
    }
}
