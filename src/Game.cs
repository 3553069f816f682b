/*
 * Runs one dance round for the main player and any others held by the player manager. Start builds
 * everything once: the step table read from the music's XML config, the audio clip, player
 * placement, the combo label and the show UI. After a one-second wait, Ready gets the server's
 * go-ahead (tutorial music skips it), and a three-second countdown ends in OnRun, which starts the
 * audio and the players' action. While the audio plays, Update hands steps to the TouchDanceStep
 * component as their trigger times pass, and the Report and Miss calls it receives are batched to
 * the server and drive the combo display. When the audio stops, OnEnd sends any results still
 * queued, asks for the battle report and opens the end screen.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region GameNameDef
///<summary>
///名称定义
///</summary>
public class GameNameDef
{
    /// <summary>
    /// Of these names, Game reads only NAME_EFFECTMOUNT, to find the object where result effects
    /// are played.
    /// </summary>
    public static string NAME_GAME				= "Game";
    public static string NAME_TOUCHDANCELEFT	= "TouchDanceStepLeft";
    public static string NAME_TOUCHDANCERIGHT	= "TouchDanceStepRigth";
    public static string NAME_SCALE				= "Scale";
    public static string NAME_CD				= "CD";
    public static string NAME_NUMBER			= "Number";
    public static string	NAME_YES				= "Yes";
    public static string	NAME_EFFECTMOUNT		= "EffectPosition";
}
#endregion
#region UIStaNameDef
///<summary>
///界面显示名称定义
///</summary>
public class UIStaNameDef
{
    public static string NAME_VALUE				= "Value";
    public static string NAME_HEAD				= "Head";
    public static string NAME_COMBO				= "Combo";
    public static string NAME_EXP				= "Exp";
    public static string NAME_BAR				= "Bar";
    public static string NAME_EVA				= "Eva";
    public static string NAME_GOOD				= "Good";
    public static string NAME_GOLD				= "Gold";
    public static string NAME_LEV				= "Lev";
    public static string NAME_MISS				= "Miss";
    public static string NAME_NAME				= "Name";
    public static string NAME_PERFECT			= "Perfect";
    public static string NAME_SCORE				= "Score";
    public static string NAME_WINER				= "Winer";
    public static string NAME_VIP				= "VIP";
}
#endregion
#region TouchResourceDef
///<summary>
///触击资源定义
///</summary>
public class TouchResourceDef
{
    public static string TOUCH_DEFAULT			= "TouchDefault";
    public static string TOUCH_DURATION			= "TouchDuration";
    public static string TOUCH_INTERVAL			= "TouchInterval";
    public static string TOUCH_YES				= "TouchYes";
}
#endregion
#region TouchType
///<summary>
///触击类型
///</summary>
public class TouchType
{
    /// <summary>
    /// Result codes stored in ReportItem.ret. Miss always records Miss (1); Report stores whatever
    /// code its caller passes.
    /// </summary>
    public const int Miss				= 1;
    public const int Cool				= 2;
    public const int Great			= 3;
    public const int Prefect			= 4;
}
#endregion

///<summary>
///舞步行为 类型定义
///</summary>
public class EffectDef
{
    #region TouchEffect
    public const int Prefect					= 3009;
    public const int DefaultTouch				= 1007;
    public const int DefaultButton			= 1009;
    public const int DefaultYes				= 1010;
    public const int DefaultDuration			= 1011;
    public const int ResultPrefect			= 1001;
    public const int ResultGreat				= 1002;
    public const int ResultCool				= 1004;
    /// <summary>
    /// Played at the effect mount by Miss.
    /// </summary>
    public const int ResultMiss				= 1006;
    
    #endregion

    #region ChangeSceneEffect
    public const int DefaultFirework			= 2002;
    #endregion

    #region ShowUIEffect
    public const int DefaultLeft				= 3007;
    public const int DefaultRight				= 3008;
    /// <summary>
    /// InitPlayer picks one of DefaultAperture, DefaultVIP1 and DefaultVIP2 by the player's Vip
    /// value: 0 gives 3000, 1 gives 3001, 2 gives 3012.
    /// </summary>
    public const int DefaultAperture			= 3000;
    public const int DefaultFootNan			= 3002;
    public const int DefaultFootNv			= 3003;
    public const int DefaultVIP1				= 3001;
    public const int DefaultVIP2				= 3012;
    #endregion
}


///<summary>
///舞步行为
///</summary>
public class Game : MonoBehaviour
{
    #region Definition
    /// <summary>
    /// Scene object names looked up with GameObject.Find. COMBO holds the number label, and
    /// SHOWCOMBO is the container shown from two consecutive hits up.
    /// </summary>
    private const string	COMBO	= "COMBOCOUNT";
    private const string	SHOWCOMBO	= "SHOWCOMBO";
    private const string	BIRTH	= "BIRTH";
    private const string	UISHOW	= "UISHOW";
    private const string    CAMERPATH = "CamerPath";
	private const string	CYLINDER  = "Cylinder";
	private const string	SKINLABLE  = "Lable";
	private const string	MOUNTHEAD  = "mount_head";
    private const string    MUSICNAME = "MUSICNAME";
    private const string    GUID	 = "GUID";
    /// <summary>
    /// Batch size for step results sent to the server in one request.
    /// </summary>
    private const int       MAXREPORT = 5;
    #endregion

	#region Const String
	/// <summary>
	/// Filled in Awake from localized texts. Entries 0 and 1 are the guide label texts shown in
	/// OnGUI, and entries 2 to 11 are the level titles chosen by SetTitle. It is static, so Awake
	/// must have run before OnGUI or SetTitle read it.
	/// </summary>
	static string [] msg;
	#endregion

    /// <summary>
    /// Keyed by step ID. Update looks steps up by StepID counting from 0, so the config's IDs must
    /// run 0, 1, 2 … without gaps and in trigger-time order.
    /// </summary>
    Dictionary<int, DanceStep>  dStep     = new Dictionary<int, DanceStep>();
    private TouchDanceStep    dsMgr       = null;
    private PlayerManager       plMgr       = null;
    private EffectPlayer        efPly       = null;
    private GameObject          goResultEffectMount  = null;

    /// <summary>
    /// Index of the next step to fire. OnReady and OnRun reset it to 0, and Update advances it.
    /// </summary>
    private int                 StepID      = 0;
    /// <summary>
    /// Set by OnRun and cleared by Update once the audio stops. Update and OnGUI do nothing while
    /// it is false.
    /// </summary>
    private bool                bRuning     = false;
    /// <summary>
    /// Pending results not yet sent. Miss and Report fill it, and OnEnd sends whatever is left.
    /// </summary>
    List<ReportItem>            dReport     = new List<ReportItem>();
    /// <summary>
    /// Holds -1 until OnRun copies the main player's ID into it. It is then used to poll opponent
    /// scores and as the key for the main score in the show UI.
    /// </summary>
    private long                MainID      = -1;
    /// <summary>
    /// When true, other players' scores are made up locally in OnReportResult and OnBattleReport,
    /// and Update does not poll opponent scores.
    /// </summary>
    public static  bool         SingleMode  { get; set; }
    private int                 nCombo      = 0;

    /// <summary>
    /// Setup callbacks run on each UI object found in CreateOneTimeResource, keyed by that object's
    /// position in its name list.
    /// </summary>
    delegate void InitUIDelegate(GameObject goUI);
    private GameObject goCount              = null;
    private GameObject goCombo              = null;
    private GameObject goPath               = null;
    private short shLev                     = 0;

    #region Component
    /// <summary>
    /// Per-seat anchors filled by InitPlayer in A–D order. Objects missing from the scene are
    /// skipped, so a list can hold fewer than four entries. OnGUI indexes the head, title and VIP
    /// lists by player order.
    /// </summary>
    List<Transform> dBirth  = new List<Transform>();
    List<GameObject> dHead  = new List<GameObject>();
    List<GameObject> dTitle = new List<GameObject>();
    List<GameObject> dVIPImages = new List<GameObject>();
    /// <summary>
    /// UI objects by name. ShowUI and HideUI toggle them, and GetShowUI reads the UIShow component
    /// on the UISHOW entry.
    /// </summary>
    Dictionary<string, GameObject> dUI = new Dictionary<string, GameObject>();
    Dictionary<int, InitUIDelegate> dDeleagte = new Dictionary<int, InitUIDelegate>();
    #endregion

    #region Load Default Resource
    /// <summary>
    /// Reads the music's config asset through the resource manager and throws if it is absent. If
    /// the asset is not a TextAsset, nothing is loaded. Each dance node under each root node
    /// becomes a DanceStep. A missing attribute makes .Value throw, and a non-numeric number makes
    /// Convert throw, so a bad file aborts setup. The method returns true whenever it does not
    /// throw.
    /// </summary>
    private bool LoadDanceStep(MusicItem item)
    {
        UnityEngine.Object obj = GameSupport.GetResourceManager().QueryAsset(WUrl.GetConfigURL(item.Name));
        if (null == obj)
            throw new NullReferenceException();

        TextAsset textAsset = obj as TextAsset;
        if (textAsset)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(textAsset.text);
            XmlNodeList nodeList = xmlDocument.SelectNodes(XmlWord.XML_ROOT);
            foreach(XmlNode xmlNode in nodeList)
            {
                XmlNodeList DancenodeList = xmlNode.SelectNodes(XmlWord.XML_DANCE);
                foreach(XmlNode Dancenode in DancenodeList)
                {
                    DanceStep step      = new DanceStep();
                    step.ID             = Convert.ToInt32(Dancenode.Attributes[XmlWord.XML_ID].Value);
                    step.Type           = Convert.ToInt32(Dancenode.Attributes[XmlWord.XML_TYPE].Value);
                    // Times and durations are written with a decimal point, whatever the device's locale.
                    step.TriggerTime    = Convert.ToSingle(Dancenode.Attributes[XmlWord.XML_TIME].Value, System.Globalization.CultureInfo.InvariantCulture);
                    step.Hold           = Dancenode.Attributes[XmlWord.XML_HOLD].Value;
                    step.Step           = Dancenode.Attributes[XmlWord.XML_STEP].Value;
                    step.Duration       = Convert.ToSingle(Dancenode.Attributes[XmlWord.XML_DURATION].Value, System.Globalization.CultureInfo.InvariantCulture);
                    // If an ID appears twice, the first step is kept and later ones are dropped.
                    if(!dStep.ContainsKey(step.ID))
                        dStep.Add(step.ID, step);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Setup that runs once from Start; it returns true or throws. The player manager, effect
    /// player and effect mount are required. The touch component, step table, audio clip and player
    /// placement are only set up when a main player exists. The UI objects are found last, and each
    /// one gets its setup delegate before it is registered in dUI.
    /// </summary>
    private bool CreateOneTimeResource()
    {
        //获取玩家管理工具
        plMgr               = GameSupport.GetPlayerManager();
        if (!plMgr) throw new NullReferenceException();
        //获取特效工具
        efPly               = GameSupport.GetEffectPlayer();
        if (!efPly) throw new NullReferenceException();

        goResultEffectMount = GameObject.Find(GameNameDef.NAME_EFFECTMOUNT);
        if (!goResultEffectMount) throw new NullReferenceException();
        goResultEffectMount.transform.localEulerAngles = new Vector3(0, -180, 0);


        Player player = plMgr.GetMain();
        if (player)
        {
            //动作指令管理器
            dsMgr = gameObject.AddComponent<TouchDanceStep>();
            if (!dsMgr) throw new NullReferenceException();
            //加载动作原始指令
            MusicItem item = GameSupport.GetMusicManager().Query(player.MusicID);
            if (LoadDanceStep(item))
            {
                UnityEngine.Object obj = GameSupport.GetResourceManager().QueryAsset(WUrl.GetMusicsURL(item.Action));
                if (null == obj) throw new NullReferenceException();
                // The clip is stopped here so that audio starts only in OnRun, after the
                // countdown.
                audio.clip = obj as AudioClip;
                audio.Stop(); 
                if (!InitPlayer(item.Action)) throw new ArgumentNullException() ;
            }
            // The main player's level; OnGUI gives each player's title that player's own level.
            shLev = player.Lev;
        }

        // COMBOCOUNT must exist, because SetComboCount drives its label and animation. SHOWCOMBO
        // starts hidden until a combo forms.
        goCount             = GameObject.Find(COMBO);
        if (!goCount) throw new NullReferenceException();

        goCombo             = GameObject.Find(SHOWCOMBO);
        if (goCombo) goCombo.SetActive(false);
        //界面
        dDeleagte.Add(0, new InitUIDelegate(OnInitShowUI));
        string[] strUIList      = new string[] { UISHOW,};
        for (int i = 0; i < strUIList.Length; i++)
        {
            GameObject goUI     = GameObject.Find(strUIList[i]);
            if (!goUI) throw new NullReferenceException(strUIList[i]);
            // Runs before the object is stored, so GetShowUI later finds the UIShow component
            // already attached.
            dDeleagte[i].Invoke(goUI);
            dUI.Add(strUIList[i], goUI);
        }
        return true;
    }

    private void OnInitShowUI(GameObject goUI)
    {
        UIShow showUI = goUI.AddComponent<UIShow>();
        if (!showUI) throw new NullReferenceException();
    }
    #endregion

    #region UIManagement
    /// <summary>
    /// Activates only the entry named szName and deactivates every other registered UI object.
    /// </summary>
    private void ShowUI(string szName)
    {
        foreach( KeyValuePair<string, GameObject> kvp in dUI)
            kvp.Value.SetActive(szName == kvp.Key ? true : false);
    }

    private void HideUI(string szName)
    {
        if (dUI.ContainsKey(szName)) dUI[szName].SetActive(false);
    }

    /// <summary>
    /// Throws if the show UI was never registered. It can return null if the object has no UIShow
    /// component, which is why callers test the result.
    /// </summary>
    private UIShow GetShowUI()
    {
        if (!dUI.ContainsKey(UISHOW)) throw new NullReferenceException();
        return dUI[UISHOW].GetComponent<UIShow>();
    }
    #endregion

    #region Player Management
    /// <summary>
    /// Collects seat anchors, head labels, titles and VIP images by fixed names, then places each
    /// player from PlayerList at the next birth point. If more players than birth points exist,
    /// dBirth throws. The catch logs the error, and any later players stay unplaced. The method
    /// returns true unless the BIRTH object itself is missing, in which case it throws.
    /// </summary>
    private bool InitPlayer(string action)
    {
        GameObject goBirth  = GameObject.Find(BIRTH);
        if (!goBirth) throw new NullReferenceException();

        string[] strBirth = new string[] { "A", "B", "C", "D" };
        foreach (string szName in strBirth)
        {
            Transform trans = goBirth.transform.Find(szName);
            if (trans) dBirth.Add(trans);
        }

        string[] strHead = new string[] { "a", "b", "c", "d" };
        foreach (string szName in strHead)
        {
            GameObject goHead  = GameObject.Find(szName);
            if (goHead) dHead.Add(goHead);
        }
        string[] strTitle = new string[] { "ta", "tb", "tc", "td" };
        foreach (string szName in strTitle)
        {
            GameObject goTitle  = GameObject.Find(szName);
            if (goTitle) dTitle.Add(goTitle);
        }
        string[] strVip = new string[] { "VIPa", "VIPb", "VIPc", "VIPd" };
        foreach (string szName in strVip)
        {
            GameObject goVip  = GameObject.Find(szName);
            if (goVip) dVIPImages.Add(goVip);
        }

        // Advances only for entries that carry a Player component. Seats therefore follow the
        // order in which players are enumerated, not their keys.
        int nIndex = 0;
        try
        {
            foreach(KeyValuePair<long, GameObject> kvp in plMgr.PlayerList )
            {
                Player player = kvp.Value.GetComponent<Player>();
                if (player)
                {
                    Vector3 position = dBirth[nIndex].position;
                    nIndex++;
                    if (player.Assemble(position, action))
                    {
                        // Vip indexes this array, so Vip 1 gets DefaultVIP1 as its foot effect.
                        int[] nEffectLoc = new int[] { EffectDef.DefaultAperture, EffectDef.DefaultVIP1, EffectDef.DefaultVIP2 };
                        player.SetFootEffect(nEffectLoc[player.Vip]);
                        // Players are drawn at 0.8 scale and put in a standing pose until OnRun
                        // starts their action.
                        player.SetScale(Vector3.one * 0.8f);
                        player.Stand(); 
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Keeps only one camera path. Any earlier path object is destroyed before a new one is created
    /// and started between the two given objects.
    /// </summary>
    private void SetPath(GameObject goBirth, GameObject goBip)
    {
        if (goPath)
            Destroy(goPath);
        goPath                                      = new GameObject(CAMERPATH);
        if (goPath)
        {
            CamPath camPath                         = goPath.AddComponent<CamPath>();
            if (camPath)
                camPath.StartCam(goBirth, goBip);
        }
    }

    /// <summary>
    /// Shows the combo only from 2 up. For example, a count of 1 hides it, and a count of 3 shows
    /// "3" and replays the label's animation. A count of 0, as used by Miss and OnEnd, also hides
    /// it.
    /// </summary>
    private void SetComboCount(int nCount)
    {
        if (nCount >= 2)
        {
            goCombo.SetActive(true);
            if (goCount.animation) goCount.animation.Play();
            UILabel ulCount = goCount.GetComponent<UILabel>();
            if (ulCount) ulCount.text = nCount.ToString();
        }
        else
        {
            goCombo.SetActive(false);
        }
    }

    #region Ready
    /// <summary>
    /// Gives a three-second countdown before play. Called from Ready, OnReadyResult and a tutorial
    /// replay.
    /// </summary>
    private void GameStart()
    {
        StartCoroutine(SetGameStart(3.0f));
    }

    /// <summary>
    /// Everything after ShowUI happens only when a MUSICNAME object exists. Without it, no banner
    /// appears and OnRun is never reached.
    /// </summary>
    IEnumerator SetGameStart(float fReadyTime)
    {
        //显示界面
        ShowUI(UISHOW);
        GameObject goMusic = GameObject.Find(MUSICNAME);
        if (goMusic)
        {
            GameObject goReady      = Instantiate(Resources.Load("UIbegin", typeof(GameObject))) as GameObject;
            if (!goReady) throw new NullReferenceException();
            goReady.transform.parent = goMusic.transform;
            goReady.transform.localScale  = Vector3.one;
            // The banner shows the main player's music name, difficulty, icon and level.
            UIReady rd              = goReady.AddComponent<UIReady>();
            if (rd)
            {
                Player player       = plMgr.GetMain();
                if (player)
                {
                    MusicItem item      = GameSupport.GetMusicManager().Query(player.MusicID);
                    rd.Name             = item.Text;
                    rd.Diff             = item.Diff;
                    rd.Icon             = item.Icon;
                    rd.Lev              = item.Lev;
                }
            }
            // Counters are reset before the wait. OnRun then starts play, and the banner is
            // removed only after play has started.
            OnReady();
            yield return new WaitForSeconds(fReadyTime);
            OnRun();
            if (goReady)
                Destroy(goReady);
        }
    }

    /// <summary>
    /// Only tutorial music starts the countdown straight away. Any other music waits for the
    /// server, and OnReadyResult starts the countdown only when ret is 0. Any other reply leaves
    /// the round unstarted.
    /// </summary>
    public void Ready()
    {
        Player player = plMgr.GetMain();
        if (player)
        {
            if (player.MusicID != MusicManager.TUTORIAL)
                GameSupport.GetHttpSession().Ready(player.ID, OnReadyResult);
            else
                GameStart();
        }
    }

    private void OnReadyResult(string text)
    {
        SCNetReady ret = HttpProtocl.ConvertObject<SCNetReady>(text);
        if (ret.ret == 0) 
            GameStart();
    }
    #endregion

    #region Report
    /// <summary>
    /// Called for a missed step. Outside the tutorial, the miss joins the report queue. In every
    /// case, the combo drops to 0 and the miss effect plays at the mount.
    /// </summary>
    public void Miss(int nStepID)
    {
        Player player = plMgr.GetMain();
        if (player)
        {
            if (player.MusicID != MusicManager.TUTORIAL)
            {
                // Results are queued until MAXREPORT (5) are held. The next result sends and
                // empties the queue, then is queued itself. Anything still queued at the end is
                // sent by OnEnd.
                if (dReport.Count >= MAXREPORT)
                {
                    GameSupport.GetHttpSession().Report(player.ID, dReport, OnReportResult);
                    dReport.Clear();
                }
                ReportItem item = new ReportItem();
                item.p          = nStepID;
                item.ret        = TouchType.Miss;
                dReport.Add(item);
            }
            nCombo              = 0;
            SetComboCount(nCombo);
            if (efPly)  efPly.PlayEffect(EffectDef.ResultMiss, goResultEffectMount.transform, true);
        }
    }

    /// <summary>
    /// Queues a scored step in the same batches as Miss, except for music ID 99999. It raises the
    /// combo by one.
    /// </summary>
    public void Report(int nStepID, int nResult)
    {
        Player player = plMgr.GetMain();
        if (player)
        {
            if (player.MusicID != 99999)
            {
                if (dReport.Count >= MAXREPORT)
                {
                    GameSupport.GetHttpSession().Report(player.ID, dReport, OnReportResult);
                    dReport.Clear();
                }
                ReportItem item = new ReportItem();
                item.p          = nStepID;
                item.ret        = nResult;
                dReport.Add(item);
            }
            // The value passed is the count with this hit, so the label first appears on the second
            // consecutive hit.
            SetComboCount(++nCombo);
        }
    }

    /// <summary>
    /// Applies a score reply when ret is 0. In SingleMode, every player gains a random amount:
    /// Random.Range(71, 200) returns 71 to 199, so the gain is 355 to 995 in steps of 5. Only the
    /// other players' scores are pushed to the UI from this loop. The main player's shown score
    /// always comes from the server's ret.score.
    /// </summary>
    private void OnReportResult(string text)
    {
        SCNetReport ret             = 
            HttpProtocl.ConvertObject<SCNetReport>(text);
        if (ret.ret == 0)
        {
            UIShow  showUI          = GetShowUI();
            if (showUI)
            {
                if (SingleMode)
                {
                    foreach (KeyValuePair<long, GameObject> kvp in plMgr.PlayerList)
                    {
                        Player player = kvp.Value.GetComponent<Player>();
                        if (!player) throw new NullReferenceException();

                        player.Score += UnityEngine.Random.Range(71, 200) * 5;
                        if (!plMgr.IsMain(player.ID))
                            showUI.Invalidate(kvp.Key, player.Score);
                    }
                }
                showUI.Invalidate(MainID, ret.score);
            }
        }
    }

    /// <summary>
    /// Miss replies are handled exactly like report replies.
    /// </summary>
    public void OnMissResult(string text)
    {
        OnReportResult(text);
    }

    /// <summary>
    /// dsMgr is set only when a main player existed at setup.
    /// </summary>
    public void DestroyDanceStep(int nID)
    {
        dsMgr.Destroy(nID);
    }
    #endregion

    #region Unity Message
	/// <summary>
	/// When the advanced setting is 0, the Cylinder object is hidden. Awake then fills msg, which
	/// OnGUI and SetTitle need later.
	/// </summary>
	void Awake()
	{
		
		int nAdvanceSettings = PlayerPrefsManager.Advanced;
		if (nAdvanceSettings == 0)
		{
			GameObject go = GameObject.Find(CYLINDER);
        	if (go)
				go.SetActive(false);
		}
		
		msg = new string[] { 
			Internationalization.QueryLocalText(1003),
            Internationalization.QueryLocalText(1004),
			Internationalization.QueryLocalText(10050),
			Internationalization.QueryLocalText(10051),
			Internationalization.QueryLocalText(10052),
			Internationalization.QueryLocalText(10053),
			Internationalization.QueryLocalText(10054),
			Internationalization.QueryLocalText(10055),
			Internationalization.QueryLocalText(10056),
			Internationalization.QueryLocalText(10057),
			Internationalization.QueryLocalText(10058),
			Internationalization.QueryLocalText(10059),
		};
	}
          	
    /// <summary>
    /// Start is a coroutine. The loop reads four entries, so all four VIP objects must exist in the
    /// scene, or indexing throws. The VIP sprites stay hidden until OnGUI shows them per player.
    /// </summary>
    IEnumerator Start()
    {
        if (!CreateOneTimeResource()) throw new NullReferenceException();

		for(int i = 0;i < 4;i ++ ) 
		{
			UISprite sprVIP			= dVIPImages[i].GetComponent<UISprite>();
			sprVIP.enabled			= false;
		}
		// Waits one second after setup before asking to start.
		yield return new WaitForSeconds(1.0f);

        Ready();
    }

    /// <summary>
    /// Fires at most one step per frame. If several steps fall due within one frame, they go out on
    /// the following frames, one per frame.
    /// </summary>
    void Update()
    {
        if (bRuning)
        {
            if (audio.isPlaying)
            {
                if (StepID < dStep.Count &&
                    audio.time >= dStep[StepID].TriggerTime)
                {
                    dsMgr.CreateDanceStepTouch(dStep[StepID]);
                    // Convert.ToInt32 rounds to the nearest second. The poll therefore runs when a
                    // step fires near a multiple of 30 s, such as 29.6 s, which rounds to 30, or
                    // 0.3 s, which rounds to 0.
                    int t = Convert.ToInt32(audio.time);
                    if ((t % 30) == 0 && !Game.SingleMode)
                    {
                        GameSupport.GetHttpSession().GetOpponetScore(MainID, OnOpponetResult);
                    }
                    StepID++;
                }
            }
            else
            {
                bRuning = false;
                OnEnd();
            }
        }
    }

    /// <summary>
    /// Stops a pending countdown, so OnRun cannot run after the object is gone.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }

	

    /// <summary>
    /// Runs on every GUI event while the round plays. The guide label switches text at 12 s for
    /// music 99999. Each player's name, title and VIP mark then follow that player's head mount.
    /// </summary>
    void OnGUI()
    {
        if (bRuning)
        {
			Player player               = plMgr.GetMain();
            if (player && audio.clip && player.MusicID == 99999)
			{
				if (audio.time <= 12)
                    SetSerachState(msg[0]);
                else
                    SetSerachState(msg[1]);
			}

            // Counts only players with a head mount, so the UI lists must hold as many entries as
            // there are such players.
            int nIndex = 0;
            foreach(KeyValuePair<long, GameObject> kvp in plMgr.PlayerList )
            {
                Player player2          = kvp.Value.GetComponent<Player>();
                if (player2)
                {
                    Transform trans     = player2.GetMount(Game.MOUNTHEAD);
                    if (trans)
                    {
                        dHead[nIndex].transform.position            = trans.position;
                        dHead[nIndex].transform.localEulerAngles    = new Vector3(0,180.0f,0); 

                        // Subtracting a negative y places the title 0.15 above the head. The VIP
                        // image sits 0.4 along x and 0.17 up.
                        dTitle[nIndex].transform.position           = trans.position - new Vector3(0, -0.15f, 0);
                        dTitle[nIndex].transform.localEulerAngles   = new Vector3(0,180.0f,0); 

                        dVIPImages[nIndex].transform.position        = trans.position - new Vector3(-0.4f, -0.17f, 0);
                        dVIPImages[nIndex].transform.localEulerAngles = new Vector3(0,180.0f,0); 

                        UILabel ulName	= dHead[nIndex].GetComponent<UILabel>();
                        if (ulName)
                                        {
                                            // The name is left empty while the player has
                                            // MissAction set.
                                            ulName.text = player2.MissAction ? string.Empty : player2.Nick;
                                            ulName.color = Color.white;
                                        }
                        
                        UILabel ulTitle   = dTitle[nIndex].GetComponent<UILabel>();
                        if (ulTitle)
                        {
                            // Each player's title follows that player's level.
                            SetTitle(dTitle[nIndex], player2.Lev);
                        }
                        
						UISprite sprVIP			= dVIPImages[nIndex].GetComponent<UISprite>();
						if (sprVIP)
						{
							// Vip 0 hides the mark, 1 shows "UIVIP_VIP", and 2 or more shows
							// "UIVIP_GoldVIP".
							sprVIP.enabled			= true;
							if (player2.Vip < 1)
								sprVIP.enabled			= false;
							else
								sprVIP.spriteName		= player2.Vip > 1 ? "UIVIP_GoldVIP" : "UIVIP_VIP";
						}
                        nIndex++;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets the guide label text if the GUID object exists. It throws if that object has no
    /// UILabel.
    /// </summary>
    private void SetSerachState(string text)
    {
        GameObject go = GameObject.Find(GUID);
        if (go)
        {
            UILabel ul = go.GetComponent<UILabel>();
            if (!ul) throw new NullReferenceException();
            ul.text = text;
        }
    }

    #region Run
    /// <summary>
    /// On success, passes the opponent score list to the show UI.
    /// </summary>
    private void OnOpponetResult(string text)
    {
        SCNetOpponet ret     = HttpProtocl.ConvertObject<SCNetOpponet>(text);
        if (ret.ret == 0)
        {
            UIShow  showUI          = GetShowUI();
            if (showUI) showUI.Invalidate(ret.list);
        }
    }

    private void OnReady()
    {
        StepID                           = 0;
        nCombo                           = 0;
    }

    /// <summary>
    /// Starts every player's action for the music and plays the audio. It records MainID and resets
    /// counters before setting bRuning, so Update starts from step 0. The camera path runs from the
    /// first birth point to the main player's Bip001 bone, so dBirth must hold at least one entry.
    /// </summary>
    private void OnRun()
    {
        Player player                       = plMgr.GetMain();
        if (player)
        {
            MusicItem musicItem             = GameSupport.GetMusicManager().Query(player.MusicID);
            foreach(KeyValuePair<long, GameObject> kvp in plMgr.PlayerList )
            {
                Player value = kvp.Value.GetComponent<Player>();
                if (value)
                    value.PlayAction(musicItem.Action);
            }
            if (audio.clip)    audio.Play();

            MainID                          = player.ID;
            StepID                          = 0;
            nCombo                          = 0;
            bRuning                         = true;

            Transform trans                 = player.GetMount("Bip001");
            if (trans)
            {
                SetPath(dBirth[0].gameObject, trans.gameObject);
            }
        }
    }

    /// <summary>
    /// Outside the tutorial, any queued results are sent first, and the battle report is requested
    /// only from that reply. With nothing queued, the battle report is requested directly. In the
    /// tutorial, a confirm box is shown instead. Players, audio, combo, UI and touches are then
    /// reset in either case.
    /// </summary>
    private void OnEnd()
    {
        Player player = plMgr.GetMain();
        if (null == player) throw new NullReferenceException();
        if (player.MusicID != MusicManager.TUTORIAL)
        {

            if (dReport.Count > 0)
            {
                GameSupport.GetHttpSession().Report(PlayerManager.MainID, dReport, OnLastReportResult);
            }
            else
            {
                GameSupport.GetHttpSession().GetBattleReport(PlayerManager.MainID, OnBattleReport);
            }
        }
        else
        {
            MessageBox.ShowConfirmBox(Internationalization.QueryLocalText(1002), OnTutorialFnish);
        }
        foreach(KeyValuePair<long, GameObject> kvp in plMgr.PlayerList )
        {
            Player value = kvp.Value.GetComponent<Player>();
            if (value) value.Stand();
        }
	    SetComboCount(0);
        if (audio.clip)    audio.Stop();
        HideUI(UISHOW);
        dsMgr.Clearup();
    }

    /// <summary>
    /// The score reply is applied first, and only then is the battle report requested.
    /// </summary>
    private void OnLastReportResult(string text)
    {
        OnReportResult(text);
        GameSupport.GetHttpSession().GetBattleReport(PlayerManager.MainID, OnBattleReport);
    }

    private void OnTutorialFnish(bool bFlag, System.Object args)
    {
        // false goes back to the menu after destroying the players. true replays the tutorial
        // from the countdown.
        if (!bFlag)
        {
            PlayerManager plMgr = GameSupport.GetPlayerManager();
            if (!plMgr) throw new NullReferenceException();
            plMgr.Destroy(false);

            GameSupport.GrabChangeScene((int)LEVELS.MENU);
        }
        else
        {
            GameStart();
        }
    }

    /// <summary>
    /// On success, the first row whose name equals the main player's nick credits money and exp to
    /// that player. The end screen is then built, with made-up rows for the other players in
    /// SingleMode. A failing ret throws, and like any other exception here it is only logged, so no
    /// end screen appears.
    /// </summary>
    private void OnBattleReport(string text)
    {
        try
        {
            SCNetGetBattleResult ret         = HttpProtocl.ConvertObject<SCNetGetBattleResult>(text);
            if (ret.ret == 0)
            {
                //update balance
                Player player               = GameSupport.GetPlayerManager().GetMain();
                foreach (BattleResultItem item in ret.list)
                {
                    if (item.name == player.Nick)
                    {
                        player.Money        += item.money;
                        player.CurExp       += item.exp;
                        break;
                    }
                }

                //instance end
                GameObject go               = Instantiate(Resources.Load("UIEnd", typeof(GameObject))) as GameObject;
                if (go) 
                {
                    UIEnd end               = go.AddComponent<UIEnd>();
                    if (end)
                    {
                        MusicItem item      = GameSupport.GetMusicManager().Query(player.MusicID);
                        if (SingleMode)
                        {
                            foreach (KeyValuePair<long, GameObject> kvp in plMgr.PlayerList)
                            {
                                Player player2  = kvp.Value.GetComponent<Player>();
                                if (!player2) throw new NullReferenceException();
                                if (!plMgr.IsMain(player2.ID))
                                {
                                    // Compared with the first row's score. For example, 5000
                                    // against 4200 gives 1, and an equal score gives -1.
                                    int nWin    = player2.Score > ret.list[0].score ? 1 : -1;
                                    ret.list.Add(Counterfeit(nWin, player2.Score, player2.Nick, item.AryScore));
                                }
                            }
                        }
                        end.Invaldate(ret.list, item.Diff, item.Text, player.Nick);
                    }
                }
                if(dUI.ContainsKey(UISHOW)) dUI[UISHOW].SetActive(false);
            }
            else
            {
                throw new System.ArgumentNullException(text);
            }
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
    }

    /// <summary>
    /// Builds an end-screen row for a simulated player. Money is 20 to 99, because the int Range
    /// excludes its maximum. The estimate is the index of the first '|'-separated threshold that is
    /// at least the score. For example, "1000|3000|6000" with 2500 gives 1. A score above every
    /// threshold leaves the estimate at its default, and a non-numeric threshold throws.
    /// </summary>
    private BattleResultItem Counterfeit(int nWin, int nScore, string szName, string szScore)
    {
        BattleResultItem item       = new BattleResultItem();
        item.score                  = nScore;
        item.name                   = szName;
        item.money                 = UnityEngine.Random.Range(20, 100);
        string[] strAry             = szScore.Split(new char[]{ '|' });
        if (strAry.Length > 0)
        {
            for (int i = 0; i < strAry.Length; i++)
            {
                if (nScore <= Convert.ToInt32(strAry[i]))
                {
                    item.estimate   = i;
                    break;
                }
            }
        }
        return item;
    }
    #endregion
    
	/// <summary>
	/// Chooses the title text and colour from level bands three levels wide, up to 30. For example,
	/// level 5 falls in 4–6 and gets msg[3], and level 8 gets msg[4]. Levels of 3 or less,
	/// including 0 and negatives, take the first band. Above 30, the label is left as it was.
	/// Colours are given as 0–255 values scaled to 0–1. The method returns the label's resulting
	/// text.
	/// </summary>
	public string SetTitle(GameObject objTitle, short shLev)
    {
        if (!objTitle) throw new NullReferenceException();
        UILabel title                   = objTitle.GetComponent<UILabel>();

        if (title)
        {            
			if (shLev <= 3)
            {          
                title.text              = msg[2];
                title.color             = new Color(255.0f / 255.0f, 247.0f / 255.0f, 214.0f / 255.0f);
            }
            else if (shLev <= 6 && shLev >= 4)
            {
                title.text              = msg[3];
                title.color             = new Color(201.0f / 255.0f, 253.0f / 255.0f, 75.0f / 255.0f);
            }
            else if (shLev <= 9 && shLev >= 7)
            {
                title.text              = msg[4];
                title.color             = new Color(148.0f / 255.0f, 252.0f / 255.0f, 236.0f / 255.0f);
            }
            else if (shLev <= 12 && shLev >= 10)
            {
                title.text              = msg[5];
                title.color             = new Color(35.0f / 255.0f, 199.0f / 255.0f, 255.0f / 255.0f);
            }
            else if (shLev <= 15 && shLev >= 13)
            {
                title.text              = msg[6];
                title.color             = new Color(255.0f / 255.0f, 130.0f / 255.0f, 130.0f / 255.0f);
            }
            else if (shLev <= 18 && shLev >= 16)
            {
                title.text              = msg[7];
                title.color             = new Color(245.0f / 255.0f, 17.0f / 255.0f, 0.0f / 255.0f);
            }
            else if (shLev <= 21 && shLev >= 19)
            {
                title.text              = msg[8];
                title.color             = new Color(234.0f / 255.0f, 132.0f / 255.0f, 255.0f / 255.0f);
            }
            else if (shLev <= 24 && shLev >= 12)
            {
                title.text              = msg[9];
                title.color             = new Color(153.0f / 255.0f, 85.0f / 255.0f, 253.0f / 255.0f);
            }
            else if (shLev <= 27 && shLev >= 25)
            {
                title.text              = msg[10];
                title.color             = new Color(255.0f / 255.0f, 250.0f / 255.0f, 104.0f / 255.0f);
            }
            else if (shLev <= 30 && shLev >= 28)
            {
                title.text              = msg[11];
                title.color             = new Color(255.0f / 255.0f, 174.0f / 255.0f, 0.0f / 255.0f);
            } 
        }
		return title.text;
    }
}
