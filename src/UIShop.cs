/*
 * Lists the equipment the main player can still buy, filtered by category tab and by the player's
 * sex. Each tab handler clears the rows and changes curType. Update sees that curType differs from
 * oldType and calls UpdateShop to build rows for the new category. UpdateShop clones a prefab row
 * for each matching EquipItem and records it in dChildReg, which ClearShop destroys. Start
 * collects the tab buttons and builds the first list with curType -1, which covers every Type
 * except 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UIShop : MonoBehaviour
{
    private const string SHOP_RETURN = "SHOP_RETURN";
    private const string SHOP_ALL = "SHOP_ALL";
    private const string SHOP_COLTHES = "SHOP_COLTHES";
    private const string SHOP_HEAD = "SHOP_HEAD";
    private const string SHOP_PANTS = "SHOP_PANTS";
    private const string SHOP_PENDANT = "SHOP_PENDANT";
    private const string SHOP_SHOE = "SHOP_SHOE";
    private const string SHOP_BUY = "SHOP_BUY";
    private const string SHOP_DEFAULT = "SHOP_DEFAULT";
    private const string SHOP_PROPS = "SHOP_PROPS";

    /// <summary>
    /// The main player, set in Start. While it is null, Update does not rebuild.
    /// </summary>
    private Player curPlayer = null;
    /// <summary>
    /// Maps equip ID to the row object currently shown.
    /// </summary>
    private Dictionary<int, GameObject> dChildReg = new Dictionary<int, GameObject>();
    /// <summary>
    /// Category requested by the last tab click, with -1 meaning all. oldType is the category
    /// Update last handled. Both start at -1, so the list built in Start is not built again on the
    /// first frame.
    /// </summary>
    private int curType = -1;
    private int oldType = -1;
    private Dictionary<string, GameObject> dTableBtn = new Dictionary<string, GameObject>();

    void Awake()
    {
        GameSupport.RegisterClickedEvent(SHOP_RETURN, OnShopReturn);
        GameSupport.RegisterClickedEvent(SHOP_ALL, OnShopAll);
        GameSupport.RegisterClickedEvent(SHOP_COLTHES, OnShopColthes);
        GameSupport.RegisterClickedEvent(SHOP_HEAD, OnShopHead);
        GameSupport.RegisterClickedEvent(SHOP_SHOE, OnShopShoe);
        GameSupport.RegisterClickedEvent(SHOP_BUY, OnShopBuy);
        GameSupport.RegisterClickedEvent(SHOP_DEFAULT, OnShopDefault);
        GameSupport.RegisterClickedEvent(SHOP_PANTS, OnShopPants);
        GameSupport.RegisterClickedEvent(SHOP_PROPS, OnShopProps);
        GameSupport.RegisterClickedEvent(SHOP_PENDANT, OnShopPendant);
    }

    void Start()
    {
        string[] names = { SHOP_ALL, SHOP_COLTHES, SHOP_HEAD, 
                           SHOP_PANTS, SHOP_PENDANT, SHOP_SHOE, SHOP_PROPS };
        foreach (string s in names)
        {
            GameObject obj = GameObject.Find(s);
            if (!obj) throw new NullReferenceException();
            dTableBtn.Add(s, obj);
        }

        PlayerManager pm = GameSupport.GetPlayerManager();
        if (pm)
        {
            curPlayer = pm.GetMain();
            if (curPlayer)
            {
                UpdateShop(curType, curPlayer.Sex);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
	    // Rebuilding happens here rather than in the click handlers. oldType is updated even
	    // without a player, so a missing player does not cause a retry every frame.
	    if (curType != oldType)
        {
            if (curPlayer)
            {
                UpdateShop(curType, curPlayer.Sex);
            }
            oldType = curType;
        }
	}

    void SelectTablePage(string szName)
    {
        foreach (KeyValuePair<string, GameObject> kvp in dTableBtn)
        {
            UIButton btn = kvp.Value.GetComponent<UIButton>();
            if (btn)
            {
                // Disables the clicked tab and enables all the others.
                btn.isEnabled = (kvp.Key == szName) ? false : true;
            }
        }
    }

    /// <summary>
    /// Skips items for which EquipManager.Suit returns true, items the player already has
    /// (IsExsit), and default equipment. Items matching the player's sex are filtered by nType: -1
    /// takes every Type except 1, and any other value takes that exact Type. Items with Sex 2 are
    /// shown for either sex, and under -1 they include Type 1. Existing rows are not removed, so
    /// the tab handlers' ClearShop must run first; an ID already in dChildReg makes Add throw.
    /// </summary>
    void UpdateShop(int nType, byte bSex)
    {
        GameObject goShop = GameObject.Find("SHOPLIST");
        if (!goShop)
        {
            throw new NullReferenceException();
        }

        EquipManager em = GameSupport.GetEquipManager();
        if (em)
        {
            GameObject prefEq = Resources.Load("UIEquipItem", typeof(GameObject)) as GameObject;
            if (!prefEq) throw new NullReferenceException();
            // For example, under nType -1, a Sex 2 item of Type 1 is listed but a same-sex item of
            // Type 1 is not.
            foreach (KeyValuePair<int, EquipItem> kvp in em.EquipList)
            {
                if (!em.Suit(kvp.Value) && !curPlayer.IsExsit(kvp.Key) && !IsDefault(kvp.Key)) 
                {
                    if (kvp.Value.Sex == bSex)
                    {
                        switch (nType)
                        {
                            case -1:
                                 if (kvp.Value.Type != 1)
                                 {
                                     AddEquipItem(kvp.Value, goShop, prefEq);
                                 }
                                 break;

                            default:
                                 if (kvp.Value.Type == nType)
                                 {
                                     AddEquipItem(kvp.Value, goShop, prefEq);
                                 }
                                 break;
                        }
                    }
                    else if (kvp.Value.Sex == 2)
                    {
                        if (nType < 0 || kvp.Value.Type == nType)
                        {
                            AddEquipItem(kvp.Value, goShop, prefEq);
                        }
                    }
                }
            }
        }
        Resources.UnloadUnusedAssets();

        UITable ta = goShop.GetComponent<UITable>();
        if (ta) ta.Reposition();

        // Resets the scroll position of the panel holding the list.
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(goShop);
        if (drag)
        {
            drag.ResetPosition();
        }
    }

    void AddEquipItem(EquipItem eqItem, GameObject parent, GameObject item)
    {
        // Clones the row prefab under parent and attaches a UIEquipItem carrying the item's ID,
        // icon, price, price type and description.
        GameObject itemAll = NGUITools.AddChild(parent, item);
        if (itemAll)
        {
            UIEquipItem eItem = itemAll.AddComponent<UIEquipItem>();
            if (eItem)
            {
                eItem.ID = eqItem.ID;
                eItem.Icon = eqItem.Icon;
                eItem.Gold = eqItem.Price;
                eItem.Type = eqItem.PriceType;
                eItem.Desc = eqItem.Desc;
            }

            // The row is registered even when no UIEquipItem was added, so ClearShop still
            // destroys it.
            dChildReg.Add(eqItem.ID, itemAll);
        }
    }

    void ClearShop()
    {
        // Destroys every shown row and empties dChildReg, so the next UpdateShop can add the same
        // IDs again.
        foreach (KeyValuePair<int, GameObject> kvp in dChildReg)
        {
            NGUITools.Destroy(kvp.Value);
        }

        dChildReg.Clear();
        Resources.UnloadUnusedAssets();
    }

    void OnShopReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIMENU", true);
    }

    void OnShopAll(GameObject goSend)
    {
        // Each tab handler clears the rows and changes curType only when the tab differs from the
        // current one, so clicking the active tab keeps its rows. Update then builds the new list.
        // The tabs map to all -1, clothes 0, head 2, shoe 3, pants 4, pendant 5 and props 9.
        if (curType != -1)
        {
            ClearShop();
            curType = -1;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopColthes(GameObject goSend)
    {
        if (curType != 0)
        {
            ClearShop();
            curType = 0;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopHead(GameObject goSend)
    {
        if (curType != 2)
        {
            ClearShop();
            curType = 2;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopShoe(GameObject goSend)
    {
        if (curType != 3)
        {
            ClearShop();
            curType = 3;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopPants(GameObject goSend)
    {
        if (curType != 4)
        {
            ClearShop();
            curType = 4;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopProps(GameObject goSend)
    {
        if (curType != 9)
        {
            ClearShop();
            curType = 9;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopPendant(GameObject goSend)
    {
        if (curType != 5)
        {
            ClearShop();
            curType = 5;
        }
        SelectTablePage(goSend.name);
    }

    void OnShopBuy(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIBUY");
    }

    void OnShopDefault(GameObject goSend)
    {
        if (curPlayer)
        {
            // Passes the player's own Equip to Apparel.
            curPlayer.Apparel(curPlayer.Equip);
        }
    }

    /// <summary>
    /// Takes the default equipment string for the player's sex, splits it on '|' and compares each
    /// part with nID as an integer. For example, "101|205" matches IDs 101 and 205. Any Sex other
    /// than FEMALE uses the MAILE list. A part that is not a number, including an empty one, makes
    /// Convert.ToInt32 throw.
    /// </summary>
    bool IsDefault(int nID)
    {
        string str = (curPlayer.Sex == (int)GENDER.FEMALE) ? EquipManager.DefaultEquip.FEMAIL
                                          : EquipManager.DefaultEquip.MAILE;
        foreach (string s in str.Split('|'))
        {
            if (nID == Convert.ToInt32(s)) return true;
        }

        return false;
    }
}
