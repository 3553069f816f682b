/*
 * Runs the main menu scene. Awake finds fixed scene objects, wires button clicks to handlers and
 * fills dCreate, which maps panel prefab names to the methods that build them. Start places the
 * main player, fills the header labels and opens the first panel chosen by OptType. Panels open
 * through Show: a creator instantiates the prefab from Resources, attaches its controller
 * component, renames the instance to the prefab name and records it in dUI, so Hide and
 * CheckMenuState can find it later. Server replies refresh the player's bag and stats. Update
 * re-applies money, gold, the VIP badge and the mute state every other frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//-----------------------------------------------
// The menu system class
//-----------------------------------------------
public class Menu:
    MonoBehaviour
{
    //-----------------------------------------------
    // Constant
    //-----------------------------------------------
    public const string GO_MENU         = "Menu";
    /// <summary>
    /// These values are names of objects already in the scene, looked up with GameObject.Find or
    /// passed to GameSupport.RegisterClickedEvent, so each must match a scene object's name
    /// exactly.
    /// </summary>
    public const string GO_POSTION      = "STANDPOSTION";
    public const string GO_PROPERTY     = "PROPERTY";
    public const string GO_MONEY        = "MONEY";
    public const string GO_GOLD         = "GOLD";
    public const string GO_POWERTIME    = "POWERTIME";
    public const string GO_BUYPWOER     = "BUYPWOER";
    public const string GO_BUYGOLD      = "BUYGOLD";
    public const string GO_BUYDIAMOND   = "BUYDIAMOND";
    public const string GO_LOOKEMAIL    = "LOOKEMAIL";
    public const string GO_FRIEND       = "FRIEND";
    public const string GO_ACHIEVMENT   = "ACHIEVMENT";
    public const string GO_SELFINFO     = "SELFINFO";
    public const string GO_SETTING      = "SETTING";
    public const string GO_TOP          = "TOP";
    public const string GO_HELP         = "HELP";
    public const string GO_PLAYERNAME   = "PLAYERNAME";
    public const string GO_PLAYERVIP    = "PLAYERVIP";
    public const string GO_VIP          = "VIP";
    public const string GO_FUNCTION     = "FUNCTION";
    public const string GO_MOVE         = "MOVE";
    public const string GO_EMAIL        = "EMAIL";
    public const string GO_PLAYERTITLE  = "PLAYERTITLE";

    //分辨率自适应
    public const string GO_UIMENU       = "UIMENU";
    /// <summary>
    /// The GO_UI values are Resources prefab paths and also the names given to the spawned panels.
    /// Show finds an open panel by that name, so the value is what counts, not the constant name;
    /// GO_UIINFO, for example, is "UIINFOR".
    /// </summary>
    public const string GO_UIBATTLE     = "UIBATTLE";
    public const string GO_UIMUSIC      = "UIMUSIC";
    public const string GO_UISHOP       = "UISHOP";
    public const string GO_UITRY        = "UITRY";
    public const string GO_UIBUY        = "UIBUY";
    public const string GO_UISTART      = "UISTART";
    public const string GO_UIPOWER      = "UIPOWER";
    public const string GO_UIDIAMOND    = "UIDIAMOND";
    public const string GO_UIGOLD       = "UIGOLD";
    public const string GO_UIEMAIL      = "UIEMAIL";
    public const string GO_UIACCOUNT    = "UIACCOUNT";
    public const string GO_UITOOL       = "UITOOL";
    public const string GO_UISIGN       = "UISIGN";
    public const string GO_UIINFO       = "UIINFOR";
    public const string GO_UIBUBBLE     = "UIHINT";
    public const string GO_UIHALL       = "UIGAMEHALL";
    public const string GO_UIVIP        = "UIVIP";
    public const string GO_UIHALLLIST   = "UIHALL";

    /// <summary>
    /// Awake sorts these anchors into dHideBg and dHideBgRe, which the panel creators switch on and
    /// off.
    /// </summary>
    public const string GO_ANCHORBOTTOM = "BottomAnchor";
    public const string GO_ANCHORCENTER = "CenterAnchor";
    public const string GO_ANCHORLEFT   = "ReplaceBgAnchorLeft";
    public const string GO_ANCHORRIGHT  = "ReplaceBgAnchorRight";

    /// <summary>
    /// Holds ten localized title strings, filled in Awake. SetTitle picks one for each three-level
    /// band, so Awake must run before any SetTitle call.
    /// </summary>
    static string[]     msg ;
    
    //-----------------------------------------------
    // Data
    //-----------------------------------------------
    private PlayerManager  	plMgr;
	/// <summary>
	/// The scene point where the main player model is placed in Start and held again in Update.
	/// </summary>
	private GameObject    	goPostion;
	private GameObject     	powerTime;
	/// <summary>
	/// Panels opened through dCreate, keyed by prefab name. Hide and Show(name, true) destroy
	/// panels through this dictionary, and CheckMenuState reads it.
	/// </summary>
	private Dictionary<string, GameObject> dUI      = new Dictionary<string, GameObject>();
	/// <summary>
	/// Maps each prefab name to the method that builds that panel. Show calls the entry and throws
	/// for any name that has none.
	/// </summary>
	private Dictionary<string, UICreateDelegate> dCreate = new Dictionary<string, UICreateDelegate>();
    /// <summary>
    /// Optional widgets from Awake; only objects found there are listed. OnCreateHall shows them
    /// and OnCreateHallList hides them.
    /// </summary>
    private List<GameObject> dHide = new List<GameObject>();
    /// <summary>
    /// The bottom and center anchors. OnCreateMenu shows them; the hall and hall list creators hide
    /// them.
    /// </summary>
    private List<GameObject> dHideBg = new List<GameObject>();
    /// <summary>
    /// The left and right replacement background anchors. Start and OnCreateMenu hide them; the
    /// hall and hall list creators show them.
    /// </summary>
    private List<GameObject> dHideBgRe = new List<GameObject>();
    //-----------------------------------------------
    // Property
    //-----------------------------------------------
	public static OptUI OptType
	{
		// Static, so its value is shared by every Menu instance. Start reads it once to choose
		// which panel opens first.
		get;
		set;
	}
	/// <summary>
	/// Each value is used as an index into suiName in Start, so the order here must match that
	/// array: UIMENU, UIBATTLE, UIMUSIC, then UIHALL.
	/// </summary>
	public enum OptUI
	{
		OptNormal = 0,
		OptBattle = 1,
		OptMusic = 2,
		OptHallList = 3,
	}
	
    //-----------------------------------------------
    // Methods
    //-----------------------------------------------
    private delegate void UICreateDelegate(string szResourceName);
	
	//-----------------------------------------------
	// Awake
	//-----------------------------------------------  
	private void Awake()
	{
        HttpSession.mSession.SyncIPURL();

		// GameObject.Find only returns active objects. Throwing here ends Awake early, so no
		// clicks are registered and dCreate and msg stay empty.
		goPostion = GameObject.Find(GO_POSTION);
        if (!goPostion)
        {
            throw new NullReferenceException();
        }
		
		powerTime = GameObject.Find(GO_POWERTIME);
		if (!powerTime)
		{
			throw new NullReferenceException ();
		}

        // Objects not found are skipped without error, so dHide may hold fewer than four entries.
        string[] go = { GO_VIP, GO_FUNCTION, GO_EMAIL, GO_MOVE };
        foreach (string strTmp in go)
        {
            GameObject goTmp = GameObject.Find(strTmp);
            if (goTmp)
            {
                dHide.Add(goTmp);
            }
        }

        string[] gobg = { GO_ANCHORBOTTOM, GO_ANCHORCENTER };
        foreach (string strTmp in gobg)
        {
            GameObject goTmp = GameObject.Find(strTmp);
            if (goTmp)
            {
                dHideBg.Add(goTmp);
            }
        }

        // These must be collected now, while they are still active: Start deactivates them, and
        // after that GameObject.Find can no longer see them.
        string[] goBgRe = { GO_ANCHORLEFT, GO_ANCHORRIGHT };
        foreach (string strTmp in goBgRe)
        {
            GameObject goTmp = GameObject.Find(strTmp);
            if (goTmp)
            {
                dHideBgRe.Add(goTmp);
            }
        }
		
		plMgr = GameSupport.GetPlayerManager();
		
		// A throw anywhere in this block is logged and ends the block, so every later registration
		// and dCreate entry is skipped. Dictionary.Add throws on a repeated key, so each name may
		// appear only once.
		try
		{
			GameSupport.RegisterClickedEvent(GO_BUYPWOER, OnBuyPower);
			GameSupport.RegisterClickedEvent(GO_BUYGOLD, OnBuyGold);
			GameSupport.RegisterClickedEvent(GO_BUYDIAMOND, OnBuyDiamond);
			GameSupport.RegisterClickedEvent(GO_LOOKEMAIL, OnLookEmail);
			GameSupport.RegisterClickedEvent(GO_FRIEND, OnFriend);
			GameSupport.RegisterClickedEvent(GO_TOP, OnTop);
			GameSupport.RegisterClickedEvent(GO_SETTING, OnSetting);
			GameSupport.RegisterClickedEvent(GO_HELP, OnHelp);
			GameSupport.RegisterClickedEvent(GO_SELFINFO, OnSelfInfo);
            GameSupport.RegisterClickedEvent(GO_VIP, OnVip);


			dCreate.Add(GO_UIMENU, OnCreateMenu);
			dCreate.Add(GO_UIBATTLE, OnCreateBattle);
			dCreate.Add(GO_UIMUSIC, OnCreateMusic);
			dCreate.Add(GO_UISHOP, OnCreateShop);
			dCreate.Add(GO_UITRY, OnCreateTry);
			dCreate.Add(GO_UIBUY, OnCreateBuy);
			dCreate.Add(GO_UISTART, OnCreateStart);
			dCreate.Add(GO_UIPOWER, OnCreatePower);
			dCreate.Add(GO_UIGOLD, OnCreateGold);
			dCreate.Add(GO_UIDIAMOND, OnCreateDiamond);
			dCreate.Add(GO_UIEMAIL, OnCreateEmail);

			dCreate.Add(GO_UIACCOUNT, OnCreateAccount);
            dCreate.Add(GO_UITOOL, OnCreateTool);
            dCreate.Add(GO_UISIGN, OnCreateSign);
            dCreate.Add(GO_UIHALL, OnCreateHall);
            dCreate.Add(GO_UIHALLLIST, OnCreateHallList);
		}
		catch (Exception _e)
		{
			Debug.LogException (_e);
		}

        // Fills msg after the try block, so it runs even if registration failed. SetTitle expects
        // exactly ten entries, indexed 0 to 9.
        msg = new string[]{
            Internationalization.QueryLocalText(10050),
            Internationalization.QueryLocalText(10051),
            Internationalization.QueryLocalText(10052),
            Internationalization.QueryLocalText(10053),
            Internationalization.QueryLocalText(10054),
            Internationalization.QueryLocalText(10055),
            Internationalization.QueryLocalText(10056),
            Internationalization.QueryLocalText(10057),
            Internationalization.QueryLocalText(10058),
            Internationalization.QueryLocalText(10059)
        }; 
	}
	
	//-----------------------------------------------
	// OnStart
	//-----------------------------------------------  
	private void Start()
	{
        //消息系统
        if (MiniChat.miniChat == null)
        {
            // Creates the shared chat object only when none exists yet, so a second visit to the
            // scene reuses the first one.
            MiniChat.Create();
        }

        
		Player plMain = plMgr.GetMain();
		if (plMain)
		{
			// Places the model at goPostion at 0.6 scale, turned 180 degrees about Y. Mouse
			// control and the stand pose are applied only if Assemble succeeds; the labels below
			// are set either way.
			if(plMain.Assemble(goPostion.transform.position, Vector3.one * 0.600f, new Vector3(0, 180, 0)))
			{
				plMain.ActiveWithMouse();
				plMain.Stand();
			}
			
			SetPower(plMain.Power);
            // Builds the name label from level and nick; level 5 and nick "Ann" give "Lv5 Ann".
            SetText(GO_PLAYERNAME, "Lv" + plMain.Lev + " " + plMain.Nick);
			SetTitle(GO_PLAYERTITLE,plMain.Lev);
			SetText(GO_MONEY, plMain.Money);
			SetText(GO_GOLD, plMain.Gold);
		}

        UpdateChar();
        // Asks the server for the bag. The reply arrives later in OnInitBagResult, so EquipList
        // may still hold old data right after Start.
        GameSupport.GetHttpSession().GetBag(PlayerManager.MainID, OnInitBagResult);
		
		// Indexed by OptType, so OptHallList (3) opens the "UIHALL" prefab.
		string[] suiName = {GO_UIMENU, GO_UIBATTLE, GO_UIMUSIC, GO_UIHALLLIST};
        // Hides the replacement backgrounds before the first panel opens. Only the hall and hall
        // list creators turn them back on.
        foreach (GameObject goTmp in dHideBgRe)
        {
            goTmp.SetActive(false);
        }
		Show(suiName[(int)OptType]);
	}


    public void UpdateChar()
    {
        // Requests fresh stats for the main player. The values are applied in OnUpdateCharResult,
        // and other code can call this to resync.
        GameSupport.GetHttpSession().UpdateChar(PlayerManager.MainID, OnUpdateCharResult);
    }


    void OnInitBagResult(string text)
    {
        // A ret of 0 means success. Any other value leaves EquipList as it was.
        SCNetGetBag stNetBag = HttpProtocl.ConvertObject<SCNetGetBag>(text);
        if (stNetBag.ret == 0)
        {
            Player player = GameSupport.GetPlayerManager().GetMain();
            if (!player)
            {
                throw new NullReferenceException();
            }

            // Replaces the list instead of merging, so items missing from the reply are dropped.
            // Example: local [A, B] and reply [B, C] give [B, C].
            player.EquipList.Clear();
            foreach (BagItem addition in stNetBag.list)
            {
                player.EquipList.Add(addition);
            }
        }
    }

    private void OnUpdateCharResult(string text)
    {
        SCNetUpdateChar stNetUpdateChar = HttpProtocl.ConvertObject<SCNetUpdateChar>(text);
        if (stNetUpdateChar.ret == 0)
        {
            Player player = plMgr.GetMain();
            if (player)
            {
                // An empty equip string from the server never triggers the prompt. The new equip
                // string is passed as args and reaches OnEquipUpdate when the box closes.
                if (stNetUpdateChar.equip.Length > 0 && stNetUpdateChar.equip != player.Equip)
                {
                    Prompt.YesBox(SystemErrorCode.Parameter
                        , Internationalization.QueryLocalText(10063)
                        , stNetUpdateChar.equip
                        , OnEquipUpdate);
                }

                // Must run before Lev is overwritten below. Otherwise the old level is lost and
                // the level-up alert can never show.
                if (stNetUpdateChar.lv > player.Lev)
                {
                    MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10031), null, null);
                }

                player.Power = stNetUpdateChar.power;
                player.Lev = stNetUpdateChar.lv;
                player.Money = stNetUpdateChar.money;
                player.Gold = stNetUpdateChar.gold;
                player.Vip = stNetUpdateChar.vip;
				player.CurExp = stNetUpdateChar.curexp;
				player.MaxExp = stNetUpdateChar.maxexp;

                SetPower(player.Power);
                if (UIPowerLabel.powerLabel != null)
                {
                    // Only power above 6 counts as extra. Power 8 gives 2, and power 4 gives 0,
                    // because Mathf.Max keeps it from going negative.
                    UIPowerLabel.powerLabel.ExtroPower = Mathf.Max(player.Power - 6, 0);
                    UIPowerLabel.powerLabel.ReplyTime = stNetUpdateChar.powertime;
                }            
            }
        }
    }


    /// <summary>
    /// Ignores bFlag. The equipment is changed only when Apparel accepts the new string; otherwise
    /// Equip and CurEquip keep their old values.
    /// </summary>
    void OnEquipUpdate(bool bFlag, object args)
    {
        Player player = plMgr.GetMain();
        if (player)
        {
            string strNewEquip = (string)args;
            if (player.Apparel(strNewEquip))
            {
                player.Equip = strNewEquip;
                player.CurEquip = strNewEquip;
            }
        }
    }

	//-----------------------------------------------
	// OnUpdate
	//-----------------------------------------------  
	private void Update()
	{
        try
        {
            // Runs only on even frames, so the label and position updates run at half the frame
            // rate.
            if (Time.frameCount % 2 == 0)
            {
                Player plMain = plMgr.GetMain();
                if (plMain)
                {
                    // Moves the player back to goPostion each time, keeping the model at the stand
                    // point.
                    plMain.SetPostion(goPostion.transform.position);
                    SetText(GO_MONEY, plMain.Money);
                    SetText(GO_GOLD, plMain.Gold);
                    SetVIPImage(plMain.Vip);
                }
            }
            if (audio)
            {
                // The audio source is muted whenever OpenSound is not 0, and plays when it is 0.
                audio.mute = (PlayerPrefsManager.OpenSound != 0 ? true : false);
            }
		}
		catch (Exception _e)
		{
			// Logs only the message as a warning, so a missing label from SetText does not stop
			// later frames.
			Debug.LogWarning (_e.Message);
		}
	}
    //-----------------------------------------------
    // SetPower
    //-----------------------------------------------
	public void SetPower(int nPower)
	{
		// Sets the sprites of children named "0" to "5" under PROPERTY; missing children or
		// sprites are skipped.
		GameObject goProperty = GameObject.Find (GO_PROPERTY);
		if (goProperty) 
		{
			for(int i=0;i<6;i++)
			{
				Transform tfTemp = goProperty.transform.Find (i.ToString ());
				if(tfTemp)
				{
					UISprite uiButton = tfTemp.gameObject.GetComponent<UISprite>();
					if(uiButton)
					{
						// Slots below nPower get the first sprite. With power 4, slots 0 to 3 get
						// "UI_ButtonBack11" and slots 4 and 5 get "UI_ButtonBack11-1". Power 6 or
						// more fills all six slots.
						uiButton.spriteName = (i < nPower) ? "UI_ButtonBack11" : "UI_ButtonBack11-1";
					}
				}
			}
		}
	}

	//-----------------------------------------------
	// SetText
	//-----------------------------------------------
	public void SetText (string szProperty, int nValue)
	{
		SetText (szProperty, nValue.ToString ());
	}
	
	//-----------------------------------------------
	// SetText
	//-----------------------------------------------
	public void SetText (string szProperty, string szText)
	{
		// Throws when no active object has the name. When the object exists but has no UILabel,
		// nothing changes.
		GameObject goText = GameObject.Find (szProperty);
		if (!goText) 
		{
			throw new NullReferenceException ();
		}
		
		UILabel uiLabel = goText.GetComponent<UILabel> ();
		if (uiLabel) 
		{
			uiLabel.text = szText;
		}
	}
	
	//-----------------------------------------------
	// SetTitle
	//-----------------------------------------------
	public void SetTitle (string strTitle, short shLev)
	{
		GameObject goTitle = GameObject.Find (strTitle);
		if (!goTitle) 
		{
			throw new NullReferenceException();
		}
		
		UILabel uiTitle = goTitle.GetComponent<UILabel> ();
		if (uiTitle) 
		{
            // Each band covers three levels, from msg[0] for 3 and below (0 and negative values
            // included) up to msg[9] for 28 to 30. Above 30 no branch matches, so the text and
            // color stay as they were. Example: level 14 falls in 13 to 15 and gets msg[4].
            if (shLev <= 3)
            {
                uiTitle.text = msg[0];
                uiTitle.color = new Color(1f, 0.9686275f, 0.8392157f);
            }
            else if (shLev <= 6 && shLev >= 4)
            {
                uiTitle.text = msg[1];
                uiTitle.color = new Color(0.7882353f, 0.9921569f, 0.2941177f);
            }
            else if (shLev <= 9 && shLev >= 7)
            {
                uiTitle.text = msg[2];
                uiTitle.color = new Color(0.5803922f, 0.9882353f, 0.9254902f);
            }
            else if (shLev <= 12 && shLev >= 10)
            {
                uiTitle.text = msg[3];
                uiTitle.color = new Color(0.1372549f, 0.7803922f, 1f);
            }
            else if (shLev <= 15 && shLev >= 13)
            {
                uiTitle.text = msg[4];
                uiTitle.color = new Color(1f, 0.5098039f, 0.5098039f);
            }
            else if (shLev <= 18 && shLev >= 16)
            {
                uiTitle.text = msg[5];
                uiTitle.color = new Color(0.9607843f, 0.06666667f, 0f);
            }
            else if (shLev <= 21 && shLev >= 19)
            {
                uiTitle.text = msg[6];
                uiTitle.color = new Color(0.9176471f, 0.5176471f, 1f);
            }
            else if (shLev <= 24 && shLev >= 22)
            {
                uiTitle.text = msg[7];
                uiTitle.color = new Color(0.6f, 0.3333333f, 0.9921569f);
            }
            else if (shLev <= 27 && shLev >= 25)
            {
                uiTitle.text = msg[8];
                uiTitle.color = new Color(1f, 0.9803922f, 0.4078431f);
            }
            else if (shLev <= 30 && shLev >= 28)
            {
                uiTitle.text = msg[9];
                uiTitle.color = new Color(1f, 0.6823530f, 0.0000000f);
            }
		}
	}

    //-----------------------------------------------
    // SetVIPImage
    //-----------------------------------------------
    public void SetVIPImage(int iVIPLev)
    {
        GameObject goHead = GameObject.Find(GO_PLAYERVIP);
        if (goHead)
        {
            UISprite uiVIP = goHead.GetComponent<UISprite>();
            if (uiVIP)
            {
                // Levels below 1 hide the badge. Level 1 shows "UIVIP_VIP", and every level from 2
                // up shows "UIVIP_GoldVIP".
                if (iVIPLev < 1)
                {
                    uiVIP.enabled = false;
                }
                else
                {
                    uiVIP.enabled = true;
                    uiVIP.spriteName = (iVIPLev > 1 ? "UIVIP_GoldVIP" : "UIVIP_VIP");
                }
            }
        }
    }

	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	public void Show(string szName)
	{
		// Each creator names its instance after the prefab, so this active-object lookup is what
		// stops a second copy of an open panel. Hidden panels are not found and would be created
		// again.
		GameObject goUI = GameObject.Find(szName);
		if( goUI )
		{
			return;
		}
		
		if( dCreate.ContainsKey(szName) )
		{
			// Passes the name as the Resources path, so the key and the prefab path must be the
			// same string.
			dCreate[szName](szName);
		}
        else
        {
            // Names with no creator throw with the name as the message, for example if
            // registration in Awake failed partway.
            throw new NullReferenceException(szName);
        }
	}
	
	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	public void Show(string szName, bool bFlag)
	{
		// When bFlag is true, every panel in dUI is destroyed and the dictionary is emptied before
		// the new panel opens. Panels not in dUI, such as those from OnSelfInfo and OnVip, stay
		// open.
		if (bFlag)
		{
			foreach(KeyValuePair<string, GameObject> pair in dUI)
			{
                NGUITools.Destroy(pair.Value);
			}
			
			dUI.Clear ();
			// Frees assets that only the destroyed panels were using.
			Resources.UnloadUnusedAssets ();
		}
        Show(szName);
	}

	//-----------------------------------------------
	// OnUnUI
	//-----------------------------------------------
	public void Hide(string szName)
	{
		// Destroys only the first match. Removing an unknown name does nothing, so calling Hide
		// twice is harmless.
		foreach(KeyValuePair<string, GameObject> pair in dUI)
		{
			if(pair.Key == szName)
			{
                NGUITools.Destroy(pair.Value);
				break;
			}
		}
		
		dUI.Remove(szName);
		Resources.UnloadUnusedAssets ();
	}

	//-----------------------------------------------
	// CheckMenuState
	//-----------------------------------------------
	public bool CheckMenuState(string szName)
	{
		// Reports only panels recorded in dUI. Panels opened by OnSelfInfo, OnVip or
		// OnCreateDiamond always give false.
		foreach(KeyValuePair<string, GameObject> pair in dUI)
		{
			if(pair.Key == szName)
			{
				return true;
			}
		}
		return false;
	}
	
    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateMenu(string szResourceName)
    {
        // Resources.Load returns null for an unknown path, and Instantiate then throws before the
        // check below runs.
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if( goSubUI )
        {
            UIMenu uiMenu = goSubUI.AddComponent<UIMenu>();
            if( !uiMenu )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
            // Runs after the instance exists, so only unreferenced assets are freed and the new
            // panel keeps its own.
            Resources.UnloadUnusedAssets ();
			
            // Shows the main anchors and hides the replacement backgrounds; OnCreateHall and
            // OnCreateHallList do the opposite.
            dUI.Add(szResourceName, goSubUI);
			foreach (GameObject goTmp in dHideBg)
			{
				goTmp.SetActive(true);
			}

            foreach (GameObject goTmp in dHideBgRe)
            {
                goTmp.SetActive(false);
            }
		}
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateBattle(string szResourceName)
    {
        // Same steps as OnCreateMenu but leaves the background lists unchanged, as do the shop,
        // try, buy, start, account, tool and sign creators.
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
        if( goSubUI )
        {
            UIBattle uiBattle = goSubUI.AddComponent<UIBattle>();
            if( !uiBattle )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();
			
            dUI.Add(szResourceName, goSubUI);
        }
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateMusic(string szResourceName)
    {
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if( goSubUI )
        {
            UIMusic uiMusic = goSubUI.AddComponent<UIMusic>();
            if( !uiMusic )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();

            dUI.Add(szResourceName, goSubUI);
        }
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateShop(string szResourceName)
    {
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
        if( goSubUI )
        {
            UIShop uiShop = goSubUI.AddComponent<UIShop>();
            if( !uiShop )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();
			
            dUI.Add(szResourceName, goSubUI);
        }
    }
	
	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateTry(string szResourceName)
	{
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
		if( goSubUI )
		{
			UITry uiTry = goSubUI.AddComponent<UITry>();
			if( !uiTry )
			{
				throw new NullReferenceException();
			}
			goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();

			dUI.Add(szResourceName, goSubUI);
		}
	}

	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateBuy(string szResourceName)
	{
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
		if( goSubUI )
		{
			UIBuy uiBuy = goSubUI.AddComponent<UIBuy>();
			if( !uiBuy )
			{
				throw new NullReferenceException();
			}
			goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();

			dUI.Add(szResourceName, goSubUI);
		}
	}

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreatePower(string szResourceName)
    {
		// Also checks dUI before creating, so a panel that is still recorded but inactive is not
		// created a second time.
		if( !dUI.ContainsKey(szResourceName) )
		{
		    GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
		    if( goSubUI )
		    {
				UIBuyPowerDialog uiPower = goSubUI.AddComponent<UIBuyPowerDialog>();
				if( !uiPower )
				{
					throw new NullReferenceException();
				}
				goSubUI.name = szResourceName;
				Resources.UnloadUnusedAssets ();

				dUI.Add(szResourceName, goSubUI);
			}
     
		}
    }
	
	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateGold(string szResourceName)
	{
		if( !dUI.ContainsKey(szResourceName) )
		{
			GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
			if( goSubUI )
			{
				UIBuyGoldDialog uiGold = goSubUI.AddComponent<UIBuyGoldDialog>();
				if( !uiGold )
				{
					throw new NullReferenceException();
				}
				goSubUI.name = szResourceName;
				Resources.UnloadUnusedAssets ();

				dUI.Add(szResourceName, goSubUI);
			}
		}
	}
	
	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateDiamond(string szResourceName)
	{
        // Opens an external web view instead of a panel. Nothing is added to dUI and no object is
        // renamed, so each call opens the view again.
        PlatformUtils.showMiniWebView("http://shop.example/mobile/napthe");
	}
	
	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateEmail(string szResourceName)
	{
		if( !dUI.ContainsKey(szResourceName) )
		{
			GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
			if( goSubUI )
			{
				UIEmail uiEmail = goSubUI.AddComponent<UIEmail>();
				if( !uiEmail )
				{
					throw new NullReferenceException();
				}
				goSubUI.name = szResourceName;
				Resources.UnloadUnusedAssets ();
				
				dUI.Add(szResourceName, goSubUI);
			}
		}
	}

	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateStart(string szResourceName)
	{
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName,typeof(GameObject)));
		if( goSubUI )
		{
			UIStart uiStart = goSubUI.AddComponent<UIStart>();
			if( !uiStart )
			{
				throw new NullReferenceException();
			}
			goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();
			
			dUI.Add(szResourceName, goSubUI);
		}
	}

	//-----------------------------------------------
	// OnUI
	//-----------------------------------------------
	void OnCreateAccount(string szResourceName)
	{
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if( goSubUI )
        {
            UIAccount uiAccount = goSubUI.AddComponent<UIAccount>();
            if( !uiAccount )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
			Resources.UnloadUnusedAssets ();
            
            dUI.Add(szResourceName, goSubUI);

        }
	}

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateTool(string szResourceName)
    {
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if (goSubUI)
        {
            // The tool panel gets the UISetting component, so the settings button opens this
            // prefab with that controller.
            UISetting uiSetting = goSubUI.AddComponent<UISetting>();
            if (!uiSetting)
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
            Resources.UnloadUnusedAssets();

            dUI.Add(szResourceName, goSubUI);

        }
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateSign(string szResourceName)
    {
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if (goSubUI)
        {
            UISign uiSign = goSubUI.AddComponent<UISign>();
            if (!uiSign)
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;
            Resources.UnloadUnusedAssets();

            dUI.Add(szResourceName, goSubUI);

        }
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateHall(string szResourceName)
    {
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if( goSubUI )
        {
            UIHall uiHall = goSubUI.AddComponent<UIHall>();
            if( !uiHall )
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;

			// Shows the dHide widgets, hides the main anchors and shows the replacement
			// backgrounds, reversing what OnCreateMenu set.
			foreach (GameObject goTmp in dHide)
			{
				goTmp.SetActive(true);
			}

			foreach (GameObject goTmp in dHideBg)
			{
				goTmp.SetActive(false);
			}

            foreach (GameObject goTmp in dHideBgRe)
            {
                goTmp.SetActive(true);
            }
			Resources.UnloadUnusedAssets ();
            
            dUI.Add(szResourceName, goSubUI);
        }
    }

    //-----------------------------------------------
    // OnUI
    //-----------------------------------------------
    void OnCreateHallList(string szResourceName)
    {
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(szResourceName, typeof(GameObject)));
        if (goSubUI)
        {
            UIHallList uiHall = goSubUI.AddComponent<UIHallList>();
            if (!uiHall)
            {
                throw new NullReferenceException();
            }
            goSubUI.name = szResourceName;

            // Unlike OnCreateHall, this also hides the dHide widgets; both show the replacement
            // backgrounds.
            foreach (GameObject goTmp in dHide)
            {
                goTmp.SetActive(false);
            }
            foreach (GameObject goTmp in dHideBg)
            {
                goTmp.SetActive(false);
            }
            foreach (GameObject goTmp in dHideBgRe)
            {
                goTmp.SetActive(true);
            }
            Resources.UnloadUnusedAssets();

            dUI.Add(szResourceName, goSubUI);
        }
    }


    //-----------------------------------------------
	// OnFriend
	//-----------------------------------------------
	void OnFriend(GameObject goSend)
	{
		// Resets the player model before the scene change, as OnTop also does.
		Player plMain = GameSupport.GetPlayerManager ().GetMain();
		if (plMain) 
		{
			plMain.ResetPlayerModle();
		}
		
		GameSupport.GrabChangeScene ((int)LEVELS.FRIEND);
	}
	
	//-----------------------------------------------
	// OnBuyPower
	//-----------------------------------------------
	void OnBuyPower(GameObject goSend)
	{
		Show (GO_UIPOWER);
	}
	
	//-----------------------------------------------
	// OnBuyGold
	//-----------------------------------------------
	void OnBuyGold(GameObject goSend)
	{
		Show (GO_UIGOLD);
	}
	
	//-----------------------------------------------
	// OnBuyDiamond
	//-----------------------------------------------
	void OnBuyDiamond(GameObject goSend)
	{
		Show (GO_UIDIAMOND);
	}
	
	//-----------------------------------------------
	// OnLookMail
	//-----------------------------------------------
	void OnLookEmail(GameObject goSend)
	{
		Show (GO_UIEMAIL);
	}
	
	//-----------------------------------------------
	// OnAccount
	//-----------------------------------------------
	void OnAccount(GameObject sender)
	{
		Show (GO_UIACCOUNT);
	}
	
	//-----------------------------------------------
	// OnTop
	//-----------------------------------------------
	void OnTop(GameObject goSend)
	{
		Player plMain = plMgr.GetMain();
		if (plMain) 
		{
			plMain.ResetPlayerModle();
		}
		// Passes a raw scene index instead of a LEVELS value like OnFriend.
		GameSupport.GrabChangeScene (8);
	}
	
	//-----------------------------------------------
	// OnSetting
	//-----------------------------------------------
	void OnSetting(GameObject goSend)
	{
		Show (GO_UITOOL);
	}
	
	//-----------------------------------------------
	// OnHelp
	//-----------------------------------------------
	void OnHelp(GameObject goSend)
	{
		// Shows a confirm box; if the player agrees, OnTutorialStart starts the tutorial.
		MessageBox.ShowConfirmBox (Internationalization.QueryLocalText (1001), OnTutorialStart, null, null);
	}

	//-----------------------------------------------
	// OnSelfInfo
	//-----------------------------------------------
	void OnSelfInfo(GameObject goSend)
	{
		// Builds the panel directly instead of going through Show and dUI. Nothing stops
		// duplicates, so each click opens another copy, and Hide cannot close it.
		GameObject goSubUI = (GameObject)Instantiate(Resources.Load(GO_UIINFO,typeof(GameObject)));
		if( !goSubUI )
		{
			throw new NullReferenceException(GO_UIINFO);
		}
		
		UIInfo uiInfo = goSubUI.AddComponent<UIInfo>();
		if( !uiInfo )
		{
			throw new NullReferenceException ();
		}

		Resources.UnloadUnusedAssets ();
	}

    //-----------------------------------------------
    // OnVip
    //-----------------------------------------------
    void OnVip(GameObject goSender)
    {
        // Loads without a type filter and casts the result, so a non-GameObject asset at this path
        // would fail in the cast. Like OnSelfInfo, the panel is not recorded in dUI.
        GameObject goSubUI = (GameObject)Instantiate(Resources.Load(GO_UIVIP));
        if (!goSubUI)
        {
            throw new NullReferenceException(GO_UIVIP);
        }

        UIVip uiVip = goSubUI.AddComponent<UIVip>();
        if (!uiVip)
        {
            throw new NullReferenceException();
        }

        Resources.UnloadUnusedAssets();
    }

	//-----------------------------------------------
	private void OnTutorialStart (bool bFlag, System.Object args)
	{
		// Acts only when bFlag is true, and only when a main player exists.
		if (bFlag)
		{
			Player plMain = GameSupport.GetPlayerManager().GetMain ();
			if (plMain) 
			{			
				// The music ID and single mode are set before the scene change, so the new scene
				// already reads them.
				plMain.MusicID = MusicManager.TUTORIAL;
	
				Game.SingleMode = true;
				GameSupport.GrabChangeScene ((int)LEVELS.GAME);
			}
		}
	}
	

    //-----------------------------------------------
    // GetMenuSystem
    //-----------------------------------------------
    public static  Menu GetMenuSystem()
    {
        // Finds the menu through its object name, so it works only while an active object named
        // "Menu" holds this component; otherwise it throws.
        GameObject goMenu = GameObject.Find(GO_MENU);
        if( !goMenu )
        {
            throw new NullReferenceException();
        }
        
        // Returns null if the object exists but has no Menu component.
        return goMenu.GetComponent<Menu>();
    }
}
