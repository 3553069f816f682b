/*
 * Defines the list-row widgets used by several screens: end-of-game rank rows, equipment shop
 * entries, friend rows, music entries, room rows, a name and score row, and a yes/no dialog. Every
 * class except UIYesNoBox looks up its named child nodes in Awake and stores them in a
 * name-to-GameObject map, and its write-only properties push data into those children's labels and
 * sprites, so Awake must run before any property is set. Click handlers registered in Awake or
 * Start send HTTP requests through GameSupport's session and handle the reply in a callback that
 * acts only when the parsed ret is 0. UIYesNoBox passes the user's choice to a caller-supplied
 * callback and then destroys itself.
 */
using UnityEngine;
using System;
using System.Text;
using ProtoBuf;
using System.Collections;
using System.Collections.Generic;

// =====================================================================================
// 终局结果排行榜Item 
// =====================================================================================
public class UIEndItem : UIChildItem
{
    // 必备Node
    const string NAME = "NAME";
    const string SCORE = "SCORE";
    const string EVA = "EVA";
    const string COIN = "COIN";
    const string AREA = "AREA";
    const string LAUD = "BTNPRAISE";
    const string APPL = "BTNAPPLY";
    const string NUMBER = "RANKNUM";

    /// <summary>
    /// All eight nodes are required: a missing child throws with its node name, so a broken prefab
    /// fails at load rather than on the first property write. Keys are added with Add, so Awake
    /// must run only once per instance.
    /// </summary>
    void Awake()
    {
        string[] strNodeText = {
            NAME, SCORE, EVA, COIN, AREA, LAUD, APPL, NUMBER
        };
        foreach (string strText in strNodeText)
        {
            Transform go = transform.Find(strText);
            if (!go)
            {
                throw new NullReferenceException(strText);
            }

            dValue.Add(strText, go.gameObject);
        }
    }

    /// <summary>
    /// Wires the praise and apply buttons; both nodes are also required by Awake.
    /// </summary>
    void Start()
    {
        Transform go = transform.Find(LAUD);
        if (go)
        {
            GameSupport.RegisterClickedEvent(go.gameObject, OnLaud);
        }

        Transform goBuf = transform.Find(APPL);
        if (go)
        {
            GameSupport.RegisterClickedEvent(goBuf.gameObject, OnApply);
        }
    }

    void OnLaud(GameObject goSend)
    {
        // Praise is sent only when a main player exists, from that player's ID to this row's ID.
        // The button is hidden right after the click whether or not a request went out, so a row
        // can be praised once per display.
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {
            GameSupport.GetHttpSession().SetLove(player.ID, ID, OnSetLoveResult);
        }

        goSend.SetActive(false);
    }

    void OnApply(GameObject goSend)
    {
        // Rows marked Robot never send a friend request; the user sees a local alert instead. The
        // request is addressed by Nick, not by ID.
        if (!Robot)            
        {
            GameSupport.GetHttpSession().RequestFriend(PlayerManager.MainID, Nick, OnRequestResult);
        }
        else
        {
            MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10018), null, null);
        }
        // Hidden in both branches, so the apply button can be used once per row.
        goSend.SetActive(false);
    }
    void OnRequestResult(string text)
    {
        // Only a ret of 0 shows the alert; any other result is ignored.
        NetResult result = HttpProtocl.ConvertObject<NetResult>(text);
        if (result.ret == 0)
        {
            MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10018), null, null);
        }
    }
    void OnSetLoveResult(string text)
    {
        NetResult result = HttpProtocl.ConvertObject<NetResult>(text);
        if (result.ret == 0)
        {

        }
    }
    public int Eva
    {
        set
        {
            // value indexes this seven-entry table directly, so only 0 through 6 are accepted and
            // anything else throws IndexOutOfRangeException. Indices 0 and 6 give the same sprite
            // name.
            string[] aryEvaluate = { "E", "S", "A", "B", "C", "D", "E" };
            SetImage(EVA, aryEvaluate[value]);
        }
    }
    public int Score
    {
        set
        {
            SetText(SCORE, value.ToString());
        }
    }
    public int Money
    {
        set
        {
            // A leading space is added, e.g. 120 is shown as " 120".
            SetText(COIN, " " + value.ToString());
        }
    }
    public int Number
    {
        set
        {
            // For example, 5 is shown as "No.5".
            SetText(NUMBER, "No." + value.ToString());
        }
    }
    public string Name
    {
        set
        {
            SetText(NAME, value);
        }
    }
    /// <summary>
    /// Stored only for the praise request; unlike the display properties it writes to no node.
    /// </summary>
    public long ID
    {
        get;
        set;
    }
    public string Area
    {
        set
        {
            SetText(AREA, value);
        }
    }

    /// <summary>
    /// Used by OnApply as the friend request target.
    /// </summary>
    public string Nick
    {
        get;
        set;
    }

    public bool Robot
    {
        get;
        set;
    }
};


//==========================================================================
// 装备选择Item
//==========================================================================
public class UIEquipItem : UIChildItem
{
    // 名字
    const string ICON = "SHOP_ICON";
    const string GOLD = "SHOP_GOLD";
    const string TYPE = "SHOP_TYPE";
    const string COLOR = "SHOP_COLOR";
    const string DESC = "SHOP_DESC";
    const string TIME = "SHOP_TIME";
    
    public int ID
    {
        get;
        set;
    }
    public string Icon
    {
        set
        {
            SetImage(ICON, value);
        }
    }
    public int Gold
    {
        set
        {
            SetText(GOLD, value.ToString());
        }
    }
    public int Type
    {
        set
        {
            // Only 0 and 1 are valid indices; other values throw IndexOutOfRangeException.
            string[] aryType = { "UI_ButtonBack06", "UI_ButtonBack05" };
            SetImage(TYPE, aryType[value]);
        }
    }
    public Color Colour
    {
        set
        {
            // Does nothing when COLOR was not found in Awake or has no UISprite.
            if (dValue.ContainsKey(COLOR))
            {
                UISprite go = dValue[COLOR].GetComponent<UISprite>();
                if (go)
                {
                    go.color = value;
                }
            }            
        }
    }
    public string Desc
    {
        set
        {
            SetText(DESC, value);
        }
    }
    public int Remain
    {
        set
        {
            string strRemain = string.Empty; ;         
            // A negative value selects one localized text as is; zero or more formats a count into
            // another localized text with string.Format.
            if (value < 0)
            {
                strRemain = Internationalization.QueryLocalText(10061);
            }
            else
            {
                strRemain = Internationalization.QueryLocalText(10062);
                // value / 86400 is integer division done before the float cast, so it truncates:
                // 200000 gives 2 and 86399 gives 0.
                int nTime = Mathf.FloorToInt((float)(value / (24 * 60 * 60)));
                strRemain = string.Format(strRemain, nTime);
            }

            SetText(TIME, strRemain);
        }
    }

    /// <summary>
    /// Node names Awake looks for anywhere below this object; static because every entry shares the
    /// same layout.
    /// </summary>
    private static string[] aryName = { ICON, GOLD, TYPE, COLOR, DESC, TIME };

    // Use this for initialization
    void Awake()
    {
        // GetComponentsInChildren returns this object and every active descendant at any depth, so
        // nested nodes are found; if two share a name, only the first one found is kept. Missing
        // nodes are simply not added.
        Transform[] aryTrans = GetComponentsInChildren<Transform>();
        foreach (Transform tran in aryTrans)
        {
            foreach (string strName in aryName)
            {
                if (strName == tran.name)
                {
                    if (!dValue.ContainsKey(strName))
                    {
                        dValue.Add(strName, (tran.gameObject));
                    }
                }
            }
        }

        // The whole entry is the click target.
        GameSupport.RegisterClickedEvent(gameObject, OnEquipItem);
    }

    //==========================================================================
    // name : OnEquipItem
    // 
    // desc : 购买装备
    //==========================================================================
    void OnEquipItem(GameObject goSend)
    {
        // The click is registered on this entry's own object, so item is this component.
        UIEquipItem item = goSend.GetComponent<UIEquipItem>();
        if (!item)
        {
            throw new NullReferenceException();
        }


        EquipItem equip = GameSupport.GetEquipManager().Query(item.ID);
        // Equipment of type 9 is bought after a confirmation that shows its description; any other
        // type goes straight to the ChangeEquip coroutine, which downloads and applies it with no
        // purchase request.
        if (equip.Type != 9)
        {
            StartCoroutine(ChangeEquip(item.ID));
        } 
        else
        {
            Prompt.YesOrNoBox(Internationalization.QueryLocalText(10060) + equip.Desc, OnYesOrNo);
        }
    }

    // ================================================
    void OnYesOrNo(bool bFlag, object args)
    {
        if (bFlag)
        {
            // Buys with this entry's ID, the same entry whose description was shown in the prompt.
            GameSupport.GetHttpSession().RequestBuyProperty(PlayerManager.MainID, ID, OnBuyItemResult);
        }
    }

    // ================================================
    void OnBuyItemResult(string text)
    {
        SCNetBuyProperty result = HttpProtocl.ConvertObject<SCNetBuyProperty>(text);
        if (result.ret == 0)
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if (player)
            {
                // Type 1 updates BigBugle and type 3 SmallBugle with result.val; any other type
                // changes only money and gold below.
                switch(result.type)
                {
                    case 1:
                        player.BigBugle = result.val;
                        break;
                    case 3:
                        player.SmallBugle = result.val;
                        break;
                }
                
                // Money and gold are replaced from the server reply for every successful purchase,
                // whatever the type.
                player.Money = result.money;
                player.Gold = result.gold;
            }
        }
    }
    // ================================================
    IEnumerator ChangeEquip(int nID)
    {
        ResourceManager resMgr = GameSupport.GetResourceManager();
        if (!resMgr)
        {
            throw new NullReferenceException();
        }

        // The query result is used without a null check, so nID must name a known equipment item.
        EquipItem item = GameSupport.GetEquipManager().Query(nID);

        // 套装
        if (item.Suit.Length > 0)
        {
            // Suit holds IDs separated by '|'; e.g. "101|102" fetches two pieces one after
            // another, each awaited before the next starts, through the download cache keyed by
            // its Version. A non-numeric part makes Convert.ToInt32 throw, ending the coroutine.
            string[] arySuit = item.Suit.Split('|');
            foreach (string suit in arySuit)
            {
                EquipItem suitItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(suit));

                WWW ws = WWW.LoadFromCacheOrDownload(WUrl.GetEquipURL(suitItem.Name), suitItem.Version);
                yield return ws;                
                resMgr.AddResource(WUrl.GetEquipURL(suitItem.Name), ws);
            }
        }

        // ---------------------
        string itemURL = WUrl.GetEquipURL(item.Name);
        // The main item is downloaded only when the resource manager does not already hold its
        // URL.
        if (!resMgr.Exist(itemURL))
        {            
            WWW ws = WWW.LoadFromCacheOrDownload(itemURL, item.Version);
            yield return ws;            

            resMgr.AddResource(itemURL, ws);
        }

        // Applying is wrapped so a failure is logged instead of ending the coroutine with an
        // exception.
        try
        {
            PlayerManager pMgr = GameSupport.GetPlayerManager();
            if (!pMgr)
            {
                throw new NullReferenceException();
            }

           
            Player player = pMgr.GetMain();
            if (player && player.AppEquip(nID))
            {
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // Yielding 0 waits one frame before the coroutine finishes.
        yield return 0;
    }
}


//==========================================================================
// 好友Item
//==========================================================================
public class UIFriendItem : UIChildItem
{
    const string ICON = "ICON";
    const string LEV = "LEV";
    const string NAME = "NAME";
    const string SIGN = "SIGN";
    const string DELETE = "DELETE";
    const string COLOR = "COLOR";

    /// <summary>
    /// Unread-message marker, shown while the chat flag list has an entry for this friend's name.
    /// </summary>
    private GameObject msgFlag; // 消息标志

    // Use this for initialization
    void Awake()
    {
        // DELETE and Send are mandatory and throw if absent; the nodes in aryName below are
        // optional, which is why their setters check ContainsKey.
        Transform go = transform.Find(DELETE);
        if (!go)
        {
            throw new NullReferenceException();
        }

        GameSupport.RegisterClickedEvent(go.gameObject, OnDelete);

        Transform goBuf = gameObject.transform.Find("Send");
        if (!goBuf)
        {
            throw new NullReferenceException();
        }
        GameSupport.RegisterClickedEvent(goBuf.gameObject, OnSendPower);

        string[] aryName = { ICON, LEV, NAME, SIGN, COLOR };
        foreach (string strName in aryName)
        {
            Transform tran = transform.Find(strName);
            if (tran)
            {
                dValue.Add(strName, tran.gameObject);
            }
        }
    }

    void Start()
    {
        // ICON and the Exclamatory marker are required in Start; the icon click opens or closes
        // the chat window.
        Transform goButton = gameObject.transform.Find(ICON);
        if (!goButton)
        {
            throw new NullReferenceException();
        }

        GameSupport.RegisterClickedEvent(goButton.gameObject, OnOpenUIChat);

        // 获取消息标志
        Transform goMessage = gameObject.transform.FindChild("Exclamatory");
        if (!goMessage)
        {
            throw new NullReferenceException();
        }

        msgFlag = goMessage.gameObject;
        // Called once directly to set the initial marker state, then subscribed so later
        // UpdateMessage notifications refresh it; msgFlag must be assigned before either.
        UpdateMessage(null);
        NotificationCenter.DefaultCenter().AddObserver(this, "UpdateMessage");
    }

    // UPDATE露出
    void UpdateMessage(Notification notification)
    {
        MessageFlag msg = GameSupport.GetRunScript<MessageFlag>();
        bool bFlag = false;
        // Matches on the displayed NAME label text, so the marker depends on Name having been set;
        // the loop stops at the first match and hides the marker if none is found.
        foreach (ChatTipItem item in msg.ChatFlag)
        {
            if (item.FriendName == this.Name)
            {
                msgFlag.SetActive(true);
                bFlag = true;
                break;
            }
        }

        if (!bFlag)
        {
            msgFlag.SetActive(false);            
        }
    }

    void OnDelete(GameObject goSend)
    {
        MessageBox.ShowConfirmBox(Internationalization.QueryLocalText(10029), OnDeleteConfirm, null, null);
    }

    void OnDeleteConfirm(bool flag, object arg)
    {
        if (!flag)
        {
            return;
        }

        // Deletion is requested by Nick, while the local removal below uses the name returned in
        // the server reply.
        GameSupport.GetHttpSession().DeleteFriend(PlayerManager.MainID, Nick, OnDeleteResult);
    }

    void OnDeleteResult(string text)
    {
        SCDeleteFriend result = HttpProtocl.ConvertObject<SCDeleteFriend>(text);
        if (result.ret == 0)
        {
            FriendManager mgr = GameSupport.GetFriendManager();
            if (mgr)
            {
                // After removing the friend locally, the friend list UI, if open, is told to
                // rebuild its friend data.
                mgr.DelFriend(result.name);

                GameObject go = Friend.GetFriend().QueryUI("UIFRIEND");
                if (go)
                {
                    UIFriend uifriend = go.GetComponent<UIFriend>();
                    if (uifriend)
                    {
                        uifriend.Invalidate(UIFriend.NeedType.NeedFriend);
                    }
                }
            }
        }

    }

    void OnSendPower(GameObject sender)
    {
        Player player = GameSupport.GetPlayerManager().GetMain();
        if (player)
        {            
            // The gift is addressed by the displayed Name, not by Nick.
            GameSupport.GetHttpSession().givePower(player.ID, Name, OnGivePowerResult);
        }
    }

    void OnOpenUIChat(GameObject sender)
    {
        // Works as a toggle: if a window named UICHAT already exists the click closes it and
        // returns rather than opening a second one.
        GameObject go = GameObject.Find("UICHAT");
        if (go)
        {
            Destroy(go);
            return;
        }

        go = Instantiate(Resources.Load("UICHAT", typeof(GameObject))) as GameObject;
        if (go)
        {
            UIChat chat = go.AddComponent<UIChat>();
            if (!chat)
            {
                throw new NullReferenceException();
            }

            chat.targetName = Name;

            // Renamed because Instantiate appends "(Clone)", and the Find above must match the
            // exact name on the next click.
            go.name = "UICHAT";

            Resources.UnloadUnusedAssets();

            // Opening a chat clears this friend's unread marker.
            msgFlag.SetActive(false);
        }
    }

    void OnGivePowerResult(string msg)
    {
        NetResult result = HttpProtocl.ConvertObject<NetResult>(msg);
        if (result.ret == 0)
        {
            MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10030), null, null);
        }
        // Runs whatever ret is, so the Send button is disabled after any reply.
        CanGivePower = 0;
    }

    public string Nick
    {
        get;
        set;
    }

    public string Icon
    {
        set
        {
            if (dValue.ContainsKey(ICON))
            {
                SetImage(ICON, value);
            }
        }
    }

    /// <summary>
    /// Reads back the label text; UpdateMessage, OnSendPower and OnOpenUIChat all use this text to
    /// identify the friend.
    /// </summary>
    public string Name
    {
        get
        {
            return GetText(NAME);
        }
        set
        {
            if (dValue.ContainsKey(NAME))
            {
                SetText(NAME, value);
            }
        }
    }

    public string Sign
    {
        set
        {
            if (dValue.ContainsKey(SIGN))
            {
                SetText(SIGN, value);
            }
        }
    }

    public int Lev
    {
        set
        {
            if (dValue.ContainsKey(LEV))
            {
                SetText(LEV, value.ToString());
            }
        }
    }

    /// <summary>
    /// Only 1 enables Send; 0 or any other value disables it. The node is looked up by name on each
    /// write, not taken from dValue.
    /// </summary>
    public int CanGivePower
    {
        set
        {
            Transform go = gameObject.transform.Find("Send");
            if (go)
            {
                // 是否可赠送
                go.gameObject.GetComponent<UIButton>().isEnabled = value == 1 ? true : false;
            }
        }
    }
    public Color Colour
    {
        set
        {
            if (dValue.ContainsKey(COLOR))
            {
                UISprite go = dValue[COLOR].GetComponent<UISprite>();
                if (go)
                {
                    go.color = value;
                }
            }
        }
    }
};

/// <summary>
/// Standalone music row that keeps its own node map and its own SetImage and SetText, which
/// silently ignore names that were not found.
/// </summary>
public class UIMusicItem : MonoBehaviour
{
    // 音乐状态
    const string ICON = "ICON";
    const string COLOR = "COLOR";
    const string NAME = "NAME";
    const string EVALUATE = "EVALUATE";
    private int curMusicID;
    private Dictionary<string, GameObject> dItem = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds DIFF/0 to DIFF/5 in order; Lev indexes it by position.
    /// </summary>
    private List<GameObject> dLev = new List<GameObject>();

    private static string[] aryName = { ICON, NAME, COLOR, EVALUATE };
    void Awake()
    {
        Transform[] aryTrans = GetComponentsInChildren<Transform>();
        foreach (Transform tran in aryTrans)
        {
            foreach (string strName in aryName)
            {
                if (strName == tran.name)
                {
                    if (!dItem.ContainsKey(strName))
                    {
                        dItem.Add(strName, (tran.gameObject));
                    }
                }
            }
        }

        // Disables the UIButton component; the click is still delivered through GameSupport's
        // registration below.
        UIButton button = GetComponent<UIButton>();
        if (button)
        {
            button.enabled = false;
        }

        Transform trans = transform.Find("DIFF");
        if (trans)
        {
            // DIFF is optional, but if present it must contain children named 0 to 5; any missing
            // one throws.
            for (int i = 0; i < 6; ++i)
            {
                Transform act = trans.Find(i.ToString());
                if (!act)
                {
                    throw new NullReferenceException();
                }

                dLev.Add(act.gameObject);
            }
        }

        GameSupport.RegisterClickedEvent(gameObject, OnMusicItem);
    }

    void OnMusicItem(GameObject goSend)
    {
        // Shows the start screen first so GetStartUI can find it, then copies the selected track's
        // details from the music manager into it.
        Menu.GetMenuSystem().Show("UISTART", true);

        UIStart start = UIStart.GetStartUI();
        if (start)
        {
            MusicItem item = GameSupport.GetMusicManager().Query(ID);
            start.ID = item.ID;
            start.Icon = item.Icon;
            start.Score = item.Score;
            start.Batter = item.Batter;
            start.Name = item.Text;
            start.Eva = item.Eva;
            start.Diff = item.Diff;
        }

        // The chosen track is remembered through PlayerPrefsManager.
        PlayerPrefsManager.MusicID = ID;
    }

    public void SetImage(string szName, string szImageName)
    {
        if (dItem.ContainsKey(szName))
        {
            UISprite go = dItem[szName].GetComponent<UISprite>();
            if (go)
            {
                go.spriteName = szImageName;
            }
        }
    }

    public void SetText(string szName, string szText)
    {
        if (dItem.ContainsKey(szName))
        {
            UILabel go = dItem[szName].GetComponent<UILabel>();
            if (go)
            {
                go.text = szText;
            }
        }
    }
    public int ID
    {
        get
        {
            return curMusicID;
        }
        set
        {
            // 获取曲目信息
            try
            {                
                // Lookup failures are logged rather than thrown, and curMusicID is still assigned,
                // so the ID is kept even when icon and name could not be filled.
                MusicItem item = GameSupport.GetMusicManager().Query(value);
                SetImage(ICON, item.Icon);
                SetText(NAME, item.Text);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            
            curMusicID = value;
        }
    }

    public Color Colour
    {
        set
        {
            if (dItem.ContainsKey(COLOR))
            {
                UISprite go = dItem[COLOR].GetComponent<UISprite>();
                if (go)
                {
                    go.color = value;
                }
            }
        }
    }
    public string Icon
    {
        set
        {
            if (dItem.ContainsKey(ICON))
            {
                UISprite go = dItem[ICON].GetComponent<UISprite>();
                if (go)
                {
                    go.spriteName = value;
                }
            }
        }
    }

    public string Name
    {
        set
        {
            if (dItem.ContainsKey(NAME))
            {
                UILabel go = dItem[NAME].GetComponent<UILabel>();
                if (go)
                {
                    go.text = value;
                }
            }
        }
    }

    /// <summary>
    /// Shows the first value markers and hides the rest, e.g. 3 shows 0 to 2 and hides 3 to 5; 6 or
    /// more shows all and 0 or less none. Requires dLev to hold six entries, i.e. DIFF was found in
    /// Awake.
    /// </summary>
    public int Lev
    {
        set
        {
            for (int i = 0; i < 6; ++i)
            {
                dLev[i].SetActive(i < value ? true : false);
            }
        }
    }

    public int Evaluate
    {
        set
        {
            // Seven entries, so only 0 to 6 are valid; other values throw
            // IndexOutOfRangeException.
            string[] aryEvaluale = { "n", "s", "a", "b", "c", "d", "e" };
            SetImage(EVALUATE, aryEvaluale[value]);
        }
    }
};

//==========================================================================
// 房间Item
//==========================================================================
public class UIRoomItem : UIChildItem
{
    // 名字
    const string PLAYERNUM = "PLAYERNUM";
    const string ROOMNAME = "ROOMNAME";
    const string ROOMNUM = "ROOMNUM";
    const string LOCK = "LOCK";
    const string ANCHORRIGHT = "ANCHORRIGHT";
    const string BTNPOPENSURE = "BTNPOPENSURE";
    const string BTNPOPCANCEL = "BTNPOPCANCEL";
    const string ROOMPOPPSD = "ROOMPOPPSD";

    /// <summary>
    /// Backing fields for Ispass and Count, kept so the getters can return what was last set.
    /// </summary>
    private int nIspass;
    private int nCount;
    // Use this for initialization
    void Awake()
    {
        // All four nodes are optional; missing ones are left out of dValue.
        string[] rName = { PLAYERNUM, ROOMNAME, ROOMNUM, LOCK };
        foreach (string strName in rName)
        {
            Transform tran = transform.Find(strName);
            if (tran)
            {
                dValue.Add(strName, tran.gameObject);
            }
        }       
    }

    // start
    void Start()
    {
        GameSupport.RegisterClickedEvent(gameObject, OnRoomItem);
    }

    public void OnRoomItem(GameObject goSend)
    {
        // Rooms with Ispass of zero or less are entered directly with an empty password; otherwise
        // a password popup is created under the ANCHORRIGHT node, and nothing happens if that node
        // is absent.
        if(this.nIspass <= 0)
        {
            GameSupport.GetHttpSession().EnterRoom(PlayerManager.MainID, RoomType, RoomID, string.Empty, OnEnterRoomResult);
        }
        else
        {
            GameObject anchor = GameObject.Find(ANCHORRIGHT);
            if(anchor)
            {
                GameObject prefab = Resources.Load("UIPOPPSD", typeof(GameObject)) as GameObject;
                if(!prefab)
                {
                    throw new NullReferenceException();
                }

                GameObject password = NGUITools.AddChild(anchor, prefab);
                if(password)
                {
                    password.name = "UIPOPPSD";
                    // The confirm and cancel buttons are wired by node name once the popup exists
                    // in the scene.
                    GameSupport.RegisterClickedEvent(BTNPOPENSURE, OnPasswordEnsure);
                    GameSupport.RegisterClickedEvent(BTNPOPCANCEL, OnPasswordCancel);
                }
            }
        }
       
    }

    void OnPasswordEnsure(GameObject goSend)
    {
        GameObject goPsd = GameObject.Find(ROOMPOPPSD);
        if (goPsd)
        {
            UIInput uiInput = goPsd.GetComponent<UIInput>();
            if (uiInput )
            {
                string pwd = string.Empty;
                // Empty input is sent as an empty string; otherwise the UTF-8 bytes are MD5-hashed
                // and Base64-encoded, which gives 24 characters for the 16 hash bytes.
                if(uiInput.text.Length > 0)
                {
                    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(uiInput.text);
                    byte[] md = md5.ComputeHash(data);
                    pwd = Convert.ToBase64String(md);
                }
                GameSupport.GetHttpSession().EnterRoom(PlayerManager.MainID, RoomType, RoomID, pwd, OnEnterRoomResult);
            }
        }
        
        // The popup is destroyed whether or not a request was sent.
        GameObject popPassWord = GameObject.Find("UIPOPPSD");
        if(popPassWord)
        {
            Destroy(popPassWord);
        }
    }

    void OnPasswordCancel(GameObject goSend)
    {
        GameObject popPassWord = GameObject.Find("UIPOPPSD");
        if(popPassWord)
        {
            Destroy(popPassWord);
        }
    }

    void OnEnterRoomResult(string text)
    {
        NetResult ret = HttpProtocl.ConvertObject<NetResult>(text);
        if(ret.ret == 0)
        {
            // Only on success does the game switch to the room scene.
            GameSupport.GrabChangeScene((int)LEVELS.ROOM);
        }
    }

    public string Name
    {
        set
        {
            SetText(ROOMNAME, value);
        }
    }

    public int Count
    {
        get
        {
            return nCount;
        }
        set
        {
            // Shown against a fixed four, e.g. 3 is shown as "3/4".
            SetText(PLAYERNUM, value.ToString() + "/4");
            nCount = value;
        }
    }

    public int Number
    {
        set
        {
            SetText(ROOMNUM, value.ToString());
        }
    }

    public int Ispass
    {
        get
        {
            return nIspass;
        }
        set
        {
            // Any nonzero value shows the lock icon, when the LOCK node exists.
            if(dValue.ContainsKey(LOCK))
            {
                dValue[LOCK].SetActive(value != 0 ? true : false);
            }
            nIspass = value;
        }
    }

    public int RoomType
    {
        get;
        set;
    }

    public int RoomID
    {
        get;
        set;
    }
};

//==========================================================================
// 显示Item
//==========================================================================
public class UIShowItem : MonoBehaviour
{
    // 名字
    const string NAME = "NAME";
    const string SCORE = "SCORE";

    private Dictionary<string, GameObject> dValue = new Dictionary<string, GameObject>();

    // Use this for initialization
    void Awake()
    {
        // Both nodes are required; a missing one throws with its name.
        string[] strNodeText = {
            NAME, SCORE
        };
        foreach (string strText in strNodeText)
        {
            Transform go = transform.Find(strText);
            if (!go)
            {
                throw new NullReferenceException(strText);
            }

            dValue.Add(strText, go.gameObject);
        }
    }

    public void SetImage(string szName, string szImageName)
    {
        // Unlike the other rows, an unknown node name throws instead of being ignored.
        if (!dValue.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        UISprite go = dValue[szName].GetComponent<UISprite>();
        if (go)
        {
            go.spriteName = szImageName;
        }
    }

    public void SetText(string szName, string szText)
    {
        if (!dValue.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }
        UILabel go = dValue[szName].GetComponent<UILabel>();
        if (go)
        {
            go.text = szText;
        }
    }

    public int Score
    {
        set
        {
            SetText(SCORE, value.ToString());
        }
    }
    public string Name
    {
        set
        {
            SetText(NAME, value);
        }
    }
};



//==========================================================================
// 系统YESNO 
//==========================================================================
public class UIYesNoBox : MonoBehaviour
{
    /// <summary>
    /// Receives true for YES or false for NO, along with the args object set on the box.
    /// </summary>
    public delegate void UIYesNoBoxCallback(bool bFlag, object args);
    const string GO_YES = "YES";
    const string GO_NO = "NO";
    const string GO_TEXT = "TEXT";


    void Start()
    {
        // Buttons are wired by node name once the box is in the scene.
        GameSupport.RegisterClickedEvent(GO_YES, OnYes);
        GameSupport.RegisterClickedEvent(GO_NO, OnNo);
    }


    public UIYesNoBoxCallback callback
    {
        get;
        set;
    }

    public object args
    {
        get;
        set;
    }

    public string Text
    {
        set
        {
            // Searches every active descendant and writes only the first node named TEXT, then
            // stops.
            Transform[] aryTrans = base.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform tran in aryTrans)
            {
                if (tran.name == GO_TEXT)
                {
                    UILabel lable = tran.gameObject.GetComponent<UILabel>();
                    if (lable)
                    {
                        lable.text = value;
                    }
                    break;
                }
            }
        }
    }

    void OnYes(GameObject goSend)
    {
        // With no callback set, the box just closes.
        if (callback != null)
        {
            callback(true, args);
        }
        // The box destroys itself after reporting, so each box answers one click at most.
        Destroy(gameObject);

    }
    void OnNo(GameObject goSend)
    {
        if (callback != null)
        {
            callback(false, args);
        }
        Destroy(gameObject);

    }
}
