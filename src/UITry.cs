/*
 * Runs the outfit try-on screen. Start collects the category tab buttons and asks the server for
 * the player's bag. OnInitBagResult stores the worn outfit, refills the player's equipment list
 * and builds the list for the current category. Tab handlers only clear the rows and change
 * curType; Update notices that curType differs from oldType and rebuilds through UpdateTry, so a
 * tab change takes effect on the next frame. Save sends the current outfit to the server and then
 * leaves the screen, while Default puts the starting outfit back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITry : MonoBehaviour
{
    /// <summary>
    /// Row objects under TRYLIST keyed by equip ID. This map must be emptied together with the
    /// objects, or AddEquipItem would skip those IDs on the next build.
    /// </summary>
    Dictionary<int, GameObject> dChildReg = new Dictionary<int, GameObject>();
    Dictionary<string, GameObject> dTableBtn = new Dictionary<string, GameObject>();

    const string TRY_RETURN = "TRY_RETURN";
    const string TRY_ALL = "TRY_ALL";
    const string TRY_COLTHES = "TRY_COLTHES";
    const string TRY_HEAD = "TRY_HEAD";
    const string TRY_PANTS = "TRY_PANTS";
    const string TRY_PENDANT = "TRY_PENDANT";
    const string TRY_SHOE = "TRY_SHOE";
    const string TRY_DEFAULT = "TRY_DEFAULT";
    const string TRY_SAVE = "TRY_SAVE";

    /// <summary>
    /// Selected category: -1 means all, otherwise an equip Type value.
    /// </summary>
    int curType = -1;
    /// <summary>
    /// Category last built; Update rebuilds whenever curType moves away from it.
    /// </summary>
    int oldType = -1;
    /// <summary>
    /// Outfit worn when the bag arrived, restored by OnTryDefault; empty until then.
    /// </summary>
    string oldequip = string.Empty;

    void Awake()
    {
        try
        {
            // A registration failure is logged and the remaining buttons stay unregistered.
            GameSupport.RegisterClickedEvent(TRY_RETURN, this.OnTryReturn);
            GameSupport.RegisterClickedEvent(TRY_ALL, this.OnTryAll);
            GameSupport.RegisterClickedEvent(TRY_COLTHES, this.OnTryColthes);
            GameSupport.RegisterClickedEvent(TRY_HEAD, this.OnTryHead);
            GameSupport.RegisterClickedEvent(TRY_SHOE, this.OnTryShoe);
            GameSupport.RegisterClickedEvent(TRY_PENDANT, this.OnTryPendant);
            GameSupport.RegisterClickedEvent(TRY_PANTS, this.OnTryPants);
            GameSupport.RegisterClickedEvent(TRY_DEFAULT, this.OnTryDefault);
            GameSupport.RegisterClickedEvent(TRY_SAVE, this.OnTrySave);
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }    

    void Start()
    {
        // These names must match the tab objects' names, since the handlers pass goSend.name to
        // SelectTablePage. A missing one throws out of Start before the bag request is sent.
        string[] array = { TRY_ALL, TRY_COLTHES, TRY_HEAD, TRY_PANTS, TRY_PENDANT, TRY_SHOE };

        foreach (string szName in array)
        {
            GameObject go = GameObject.Find(szName);
            if (!go)
            {
                throw new System.NullReferenceException();
            }

            dTableBtn.Add(szName, go);
        }

        GameSupport.GetHttpSession().GetBag(PlayerManager.MainID, OnInitBagResult);
    }

    void OnInitBagResult(string text)
    {
        SCNetGetBag scGetBag = HttpProtocl.ConvertObject<SCNetGetBag>(text);
        if (scGetBag.ret == 0)
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if (!player)
            {
                throw new System.NullReferenceException();
            }

            // oldequip is captured before the list is refilled so that OnTryDefault can return to
            // it.
            oldequip = player.Equip;
            // Clearing first means a repeated reply replaces the list instead of appending to it.
            player.EquipList.Clear();
            foreach (BagItem bi in scGetBag.list)
            {
                player.EquipList.Add(bi);
            }

            this.SelectTablePage(TRY_ALL);

            // Built directly because Update only rebuilds when curType has changed, which has not
            // happened on a first load.
            this.UpdateTry(curType);
        }
    }   
    
    void Update()
    {
        if(curType != oldType)
        {
            PlayerManager pm = GameSupport.GetPlayerManager();
            if(pm)
            {
                Player player = pm.GetMain();
                if(player)
                {
                    this.UpdateTry(curType);
                }
            }            

            oldType = curType;
        }
    }

    void SelectTablePage(string szName)
    {
        foreach (KeyValuePair<string, GameObject> kv in dTableBtn)
        {
            UIButton btn = kv.Value.GetComponent<UIButton>();
            if (btn)
            {
                btn.isEnabled = (kv.Key == szName) ? false : true;
            }
        }
    }

    void UpdateTry(int nType)
    {
        EquipManager eMgr = GameSupport.GetEquipManager();
        if (!eMgr)
        {
            throw new System.NullReferenceException();
        }
        GameObject goParent = GameObject.Find("TRYLIST");
        if (!goParent)
        {
            throw new System.NullReferenceException();
        }

        Player player = GameSupport.GetPlayerManager().GetMain();
        if(player)
        {
            GameObject tagItem = Resources.Load("UITryItem", typeof(GameObject)) as GameObject;

            if (!tagItem)
            {
                throw new System.NullReferenceException();
            }

            foreach (BagItem ite in player.EquipList)
            {
                EquipItem eq = eMgr.Query(ite.itemid);

                // Items for which Suit returns true are left out of every category.
                if (!eMgr.Suit(eq))
                {
                    // The all view (-1) lists every type except 1, while a tab lists only its own
                    // type; for example, curType 3 shows only items with Type 3.
                    if (nType < 0)
                    {
                        if (eq.Type != 1)
                        {
                            AddEquipItem(eq, goParent, tagItem, ite.time);
                        }
                    }
                    else
                    {
                        if (eq.Type == nType)
                        {
                            AddEquipItem(eq, goParent, tagItem, ite.time);
                        }
                    }
                }                
            }
        }

        // Layout and scroll are reset even when there was no main player and nothing was added.
        UITable table = goParent.GetComponent<UITable>();
        if (table)
        {
            table.Reposition();
        }

        UIDraggablePanel ip = NGUITools.FindInParents<UIDraggablePanel>(goParent);
        if (ip)
        {
            ip.ResetPosition();
        }
    }
    
    void AddEquipItem(EquipItem eq, GameObject goParent, GameObject item, int nTime)
    {
        // Rows are keyed by equip ID: a second bag entry with the same itemid keeps the first row.
        if (dChildReg.ContainsKey(eq.ID))
        {
            return;
        }
        GameObject goChIld = NGUITools.AddChild(goParent, item);
        if (goChIld)
        {
            UIEquipItem equipItem = goChIld.AddComponent<UIEquipItem>();
            if (equipItem)
            {
                equipItem.ID = eq.ID;
                equipItem.Icon = eq.Icon;
                equipItem.Remain = nTime;
            }

            dChildReg.Add(eq.ID, goChIld);            
        }
    }

    void ClearTry()
    {
        // Destroys every row and empties the registry, so the next UpdateTry can add the same IDs
        // again.
        foreach (KeyValuePair<int, GameObject> kv in dChildReg)
        {
            NGUITools.Destroy(kv.Value);
        }

        dChildReg.Clear();
    }

    void OnTryReturn(GameObject goSend)
    {
        try
        {  
            // Any exception from showing the menu switches to the fallback below, which
            // re-activates the room UI and removes this screen.
            Menu.GetMenuSystem().Show("UIMENU", true);
        }
        catch (System.Exception)
        {
            // 从UIRoom跳转过来的

            GameObject goUIroom = GameObject.Find("UIROOM");
            if (goUIroom)
            {
                UIRoom room = goUIroom.GetComponent<UIRoom>();
                if (room)
                {
                    room.ActiveUI(true);
                }
            }

            Destroy(this.gameObject);
        }      
    }
    
    void OnTryAll(GameObject goSend)
    {
        // Re-clicking the current tab only refreshes the button states. Otherwise the rows are
        // cleared and Update rebuilds them on the next frame.
        if (curType != -1)
        {
            ClearTry();
            curType = -1;
        }

        SelectTablePage(goSend.name);
    }

    /// <summary>
    /// The other tab handlers follow the same pattern with their own type: clothes 0, head 2, shoe
    /// 3, pants 4, pendant 5. No tab selects type 1.
    /// </summary>
    void OnTryColthes(GameObject goSend)
    {
        if(curType != 0)
        {
            ClearTry();
            curType = 0;
        }

        SelectTablePage(goSend.name);
    }

    void OnTryHead(GameObject goSend)
    {
        if (curType != 2)
        {
            ClearTry();
            curType = 2;
        }

        SelectTablePage(goSend.name);
    } 

    void OnTryShoe(GameObject goSend)
    {
        if (curType != 3)
        {
            ClearTry();
            curType = 3;
        }

        SelectTablePage(goSend.name);
    }

    void OnTryPants(GameObject goSend)
    {
        if (curType != 4)
        {
            ClearTry();
            curType = 4;
        }

        SelectTablePage(goSend.name);
    }

    void OnTryPendant(GameObject goSend)
    {
        if (curType != 5)
        {
            ClearTry();
            curType = 5;
        }

        SelectTablePage(goSend.name);
    }

    void OnTryDefault(GameObject goSend)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        // Does nothing until the bag reply has set oldequip. No request is sent here; saving still
        // goes through OnTrySave.
        if(player && oldequip.Length != 0)
        {
            player.Apparel(oldequip);
        }
    }

    void OnTrySave(GameObject goSend)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            // The outfit currently being tried on, CurEquip, is what gets sent.
            GameSupport.GetHttpSession().SwapEquip(player.ID, player.CurEquip, this.OnSwapResult);
        }
    }

    void OnSwapResult(string text)
    {
        SCNetSwapEquip scSwap = HttpProtocl.ConvertObject<SCNetSwapEquip>(text);
        // On a failed reply nothing changes and the screen stays open.
        if(scSwap.ret == 0)
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if(player)
            {
                Debug.Log(">> old:" + player.Equip);
                // 如果换装成功，则更新原装备，否则保持原样
                if(player.Apparel(scSwap.curequip))
                {
                    player.Equip = scSwap.curequip;
                }
                Debug.Log(">> new:" + player.Equip);                
            }

            // Leaving the screen uses the same menu-or-room fallback as OnTryReturn.
            try
            {
                Menu.GetMenuSystem().Show("UIMENU", true);
            }
            catch(System.Exception)
            {
                // 从UIRoom跳转过来的
                
                GameObject goUIroom = GameObject.Find("UIROOM");
                if (goUIroom)
                {
                    UIRoom room = goUIroom.GetComponent<UIRoom>();
                    if(room)
                    {
                        room.ActiveUI(true);
                    }
                }

                Destroy(this.gameObject);
            }            
        }
    }
}
