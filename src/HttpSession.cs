/*
 * Wraps the game's HTTP traffic to its server. HttpSession is a MonoBehaviour reachable through
 * the static mSession. It turns each typed request into a JSON string with HttpProtocl and posts
 * it as the form field json to the server URL plus a method name from HttpMothed. A coroutine then
 * hands the response text to the caller's DelegateResult, after showing a localized alert for any
 * nonzero ret code. A network error shows an alert whose callback can send the game back to the
 * login scene, and HttpResult separately parses flat key:value text into a dictionary read through
 * typed getters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Holds the pairs parsed from one piece of text; each constructor parses once, trimming only the
/// whole text, so the getters afterwards only read dResult.
/// </summary>
public class HttpResult
{
    /// <summary>
    /// Keys and values are stored as raw substrings with no trimming, so "a:1, b:2" stores the key
    /// " b" with its leading space.
    /// </summary>
    private Dictionary<string,string> dResult = new Dictionary<string,string>();

	public HttpResult( string szText )
	{
        Parse(szText.Trim());
	}

    /// <summary>
    /// Reads the body through ws.text, so the request must have finished before this constructor
    /// runs.
    /// </summary>
    public HttpResult(WWW ws)
    {
        Parse(ws.text.Trim());
    }

    /// <summary>
    /// Uses the Parse overload that catches nothing, so malformed text reaches the caller of this
    /// constructor as an exception rather than a log line.
    /// </summary>
    public HttpResult(string szText, char splitA, char splitB)
    {
        Parse(szText.Trim(),splitA,splitB);
    }

    /// <summary>
    /// Every typed getter follows the same pattern: a missing key throws NullReferenceException
    /// carrying the key name, and a present value goes through Convert, which throws on non-numeric
    /// text or overflow; "300" passes the lookup here but overflows a byte.
    /// </summary>
    public byte ToByte(string szName)
    {
        if (!dResult.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        return Convert.ToByte(dResult[szName]);
    }

    public short ToShort(string szName)
    {
        if (!dResult.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        return Convert.ToInt16(dResult[szName]);
    }

    public int ToInt32(string szName)
    {
        if (!dResult.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        return Convert.ToInt32(dResult[szName]);
    }

    public long ToInt64(string szName)
    {
        if (!dResult.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        return Convert.ToInt64(dResult[szName]);
    }

    /// <summary>
    /// Returns the stored substring unchanged, so a value parsed from "name: x" keeps its leading
    /// space.
    /// </summary>
    public string ToString(string szName)
    {
        if (!dResult.ContainsKey(szName))
        {
            throw new NullReferenceException(szName);
        }

        return dResult[szName];
    }

	/// <summary>
	/// Splits on commas into pairs and each pair on colons: "gold:10,lv:3" gives {gold:"10",
	/// lv:"3"}. A pair that does not split into exactly two parts, such as a value containing a
	/// colon, or a repeated key rejected by Dictionary.Add, stops parsing; the exception is only
	/// logged and the pairs added before it stay.
	/// </summary>
	public void Parse( string szText )
	{
		Debug.Log(">> Http Parse Begin : " + szText);
        try
        {
            string[] szResult = szText.Split(',');
            foreach (string szValue in szResult)
            {
                string[] szPairs = szValue.Split(':');
                if (szPairs.Length != 2)
                {
                    throw new ArgumentNullException(szText);
                }

                dResult.Add(szPairs[0],szPairs[1]);
            }
        }
        catch(Exception exe)
        {
            Debug.Log(exe.Message);
        }

        // The logged count is the only sign of how many pairs survived when parsing stopped early.
        Debug.Log(">> Http Parse End : " + dResult.Count);
	}

    /// <summary>
    /// Same splitting with caller-chosen separators, but nothing is caught: empty text, a pair
    /// without exactly two parts or a duplicate key throws out of here, leaving earlier pairs in
    /// dResult. With ';' and '=', "a=1;b=2" gives {a:"1", b:"2"}.
    /// </summary>
    public void Parse(string szText, char splitA, char splitB)
    {
        if (szText.Length <= 0)
        {
            throw new ArgumentNullException(szText);
        }
        
        string[] szResult = szText.Split(splitA);
        foreach (string szValue in szResult)
        {
            string[] szPairs = szValue.Split(splitB);
            if (szPairs.Length != 2)
            {
                throw new ArgumentNullException(szText);
            }

            dResult.Add(szPairs[0], szPairs[1]);
        }
    }
}

/// <summary>
/// Path segments for the server's endpoints; OnPost appends the chosen one to ipURL after a slash,
/// so each value must match the server's route name exactly.
/// </summary>
public class HttpMothed
{
	public const string VERSION = "version";
    public const string LOGON = "logon";
    public const string GETPLAYER = "getplayerlist";
    public const string CREATCHAR = "createchar";
    public const string GETBAG = "bag";
    public const string BUYITEM = "buy_equip";
    public const string SWAPEQUIP = "swap_equip";
    public const string MUSICINFO = "musicinfo";
    public const string SINGLEBATTLE = "singlebattle";
    public const string READY = "readybattle";
    public const string REPORT = "point";
    public const string BATTLEREPORT = "battlereport";
    public const string GETFRIEND = "getfriend";
    public const string QUICKBATTLE = "quickbattle";
    public const string OPPONETSCORE = "opponentscore";
    public const string FINDPLAYER = "findplayer";
    public const string SHAKEFRIEND = "shake_friend";
    public const string SIDEPLAYER = "sideplayer";
    public const string GETREQUEST = "getapplicate";
    public const string DELETEFRIEND = "delfriend";
    public const string REQFRIEND = "reqfriend";
    public const string ANSWER = "ansfriend";
    public const string SETLOVE = "setlove";
    public const string BUYPROPERTY = "buyproperty";
    public const string VERITYIAP = "verityIap";
    public const string UPDATECHAR = "updatechar";
    public const string REGIST = "registeraccount";
    public const string SENDCHAT = "chat";
    public const string GIVEPOWER = "givepower";
    public const string GETPOWERLIST = "getpowerlist";
    public const string ACCEPTPOWER = "acceptpower";
    public const string ACCEPTPOWERALL = "acceptpowerall";
    public const string RECEIVECHAT = "receivechat";
    public const string RANK = "rank";
    public const string GETMESSAGE = "getmessage";
    public const string SIGNIN = "signin";
    public const string MUSICRANK = "musicdetail";
    public const string MDIDIOGRAPH = "mdidiograph";
    public const string MDHEAD = "mdhead";
    public const string QUERYVIP = "queryvip";
    public const string BUYVIP = "buyvip";
    public const string ENTERDANCE = "enterdance";
    public const string CREATEROOM = "createroom";
    public const string EXITROOM = "exitroom";
    public const string ROOMLIST = "roomlist";
    public const string ROOMINFO = "roominfo";
    public const string ENTERROOM = "enterroom";
    public const string SETROOMMUSIC = "setroommusic";
    public const string OPENFIGHT = "openfight";
    public const string OPENROOMFIGHT = "openroomfight";
    public const string ROOMOPER = "roomoper";
    public const string PUBCHAT = "pubchat";
    public const string SUBCHAT = "subchat";
    public const string MINGAME = "mingame";
    public const string LOGINBYVIETNAM = "vietnamlogin";
}

/// <summary>
/// Named ret code values of the kind GetRet reads from a response.
/// </summary>
public class HttpErrorCode
{
    public const int NOTFOUND_PLAYER = 19;
}

/// <summary>
/// Every request runs as a coroutine on this component, so StopAllCoroutines on it cancels pending
/// calls and their callbacks never run.
/// </summary>
public class HttpSession : MonoBehaviour
{

    /// <summary>
    /// Base URL for all requests, from the GAME_SERVER environment variable when set and otherwise
    /// a built-in default; it carries no trailing slash because OnPost and the sound coroutines add
    /// one.
    /// </summary>
    private string ipURL = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "https://203.0.113.10:8080";

    // A password or login key in a request: the log shows it as ***.
    private const string SECRET = "\"(pwd|key)\":\"(\\\\.|[^\"\\\\])+\"";
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
	/// is destroyed; a second instance's Awake overwrites the first.
	/// </summary>
	public static HttpSession mSession;

    /// <summary>
    /// Read by GetPlayerList, CreatePlayer and GetBag, which identify the caller by account rather
    /// than player id; it must be set before those calls or 0 is sent.
    /// </summary>
    public int AccountID { get; set; }
    public string Username { get; set; }

    /// <summary>
    /// Pulls the numeric ret code out of raw response text without a JSON parser. It finds the
    /// first "ret", ends at the next comma or, failing that, the next closing brace, and skips the
    /// five characters ret": to reach the digits. For {"ret":46,"x":1}, nRetPos is 2 and nEndPos is
    /// 9, giving the slice ret":46 and the result 46. A missing ret or terminator throws, as does
    /// Int32.Parse on a non-numeric slice.
    /// </summary>
    private int GetRet(string text)
    {
        int nRetPos = text.IndexOf("ret");
        if (nRetPos == -1)
        {
            throw new Exception("Net date error!");
        }

        int nEndPos = text.IndexOf(",", nRetPos);
        if (nEndPos == -1)
        {
            nEndPos = text.IndexOf("}", nRetPos);
            if (nEndPos == -1)
            {
                throw new Exception("Net date error!");
            }
        }

        string szCode = text.Substring(nRetPos, nEndPos - nRetPos);
        return Int32.Parse(szCode.Substring(5));
    }

    /// <summary>
    /// Posts one request and handles its reply; when bBarrierBox is true the blocking prompt covers
    /// the whole round trip and is hidden before any alert or callback. execute runs only for a
    /// non-empty response without transport error, and it runs even when ret is nonzero, so callers
    /// must check ret themselves; an empty body calls nothing.
    /// </summary>
    private IEnumerator OnPost(string szMothedName, string text, DelegateResult execute,bool bBarrierBox)
    {
        if (bBarrierBox)
        {
            Prompt.ShowBarrierBox();
        }

        string curSendURL = ipURL + "/" + szMothedName;

        // The replacement keeps the field name through $1 and masks only the value, so "pwd":"abc"
        // is logged as "pwd":"***".
        Debug.Log(">> Http Request : " + curSendURL + " json:" + Regex.Replace(text, SECRET, "\"$1\":\"***\""));


        WWWForm wf = new WWWForm(); 
        // The whole serialized request travels as one form field named json.
        wf.AddField("json",text);

        WWW ws = new WWW(curSendURL,wf);

        // Yielding the WWW object suspends the coroutine until the transfer completes, after which
        // error and text can be read.
        yield return ws;

        if (bBarrierBox)
        {
            Prompt.HideBarrierBox();
        }

        // On a transport error execute is never called; OnErrorCode runs when the alert reports
        // back.
        if (ws.error != null)
        {
            MessageBox.ShowAlertBox("Disconnected \n" + ws.error, OnErrorCode);
        }
        else
        {
            Debug.Log(">> Http Result :" + ws.text);
            if( ws.text.Length != 0 )
            {
                // GetRet throws when the body has no ret field, which ends this coroutine before
                // execute is reached.
                int nRetCode = GetRet(ws.text);
                if (nRetCode != 0)
                {
                    // Codes without a localized text give an empty string and show no alert.
                    string szErrorText = Internationalization.QueryLocalText(nRetCode);
                    if (szErrorText.Length > 0)
                    {
                        MessageBox.ShowAlertBox(szErrorText);
                    }

                    // Code 46 also clears the main player id and switches to the login scene, and
                    // execute below still runs afterwards.
                    if (nRetCode == 46)
                    {
                        PlayerManager.MainID = 0L;
                        GameSupport.GrabChangeScene((int)LEVELS.LOGIN);
                    }
                }

                execute(ws.text);
            }
        }
    }

    /// <summary>
    /// Same flow as the overload above without the blocking prompt; the alert, code 46 and callback
    /// handling are duplicated, so a change to one needs the same change in the other.
    /// </summary>
    private IEnumerator OnPost(string szMothedName, string text, DelegateResult execute)
    {

        string curSendURL = ipURL + "/" + szMothedName;

        Debug.Log(">> Http Request : " + curSendURL + " json:" + Regex.Replace(text, SECRET, "\"$1\":\"***\""));


        WWWForm wf = new WWWForm();
        wf.AddField("json", text);

        WWW ws = new WWW(curSendURL, wf);

        yield return ws;


        if (ws.error != null)
        {
            MessageBox.ShowAlertBox("Disconnected \n" + ws.error, OnErrorCode);
        }
        else
        {
            Debug.Log(">> Http Result :" + ws.text);
            if (ws.text.Length != 0)
            {
                int nRetCode = GetRet(ws.text);
                if (nRetCode != 0)
                {
                    string szErrorText = Internationalization.QueryLocalText(nRetCode);
                    if (szErrorText.Length > 0)
                    {
                        MessageBox.ShowAlertBox(szErrorText);
                    }

                    if (nRetCode == 46)
                    {
                        PlayerManager.MainID = 0L;
                        GameSupport.GrabChangeScene((int)LEVELS.LOGIN);
                    }
                }
                execute(ws.text);
            }
        }
    }

    /// <summary>
    /// Alert callback after a network failure; both arguments are ignored. It cancels every pending
    /// request on the session GameSupport returns, then, unless the login scene is already current,
    /// unloads assets, destroys all players and loads the login scene.
    /// </summary>
    private void OnErrorCode(bool flag,object arg)
    {
        GameSupport.GetHttpSession().StopAllCoroutines();
        if (Loading.CurSceneID != (int)LEVELS.LOGIN)
        {
            GameSupport.GetResourceManager().UnloadAsset(true);
            PlayerManager pm = GameSupport.GetPlayerManager();
            if (pm != null)
            {
                pm.DestroyAll();
            }
            GameSupport.GrabChangeScene((int)LEVELS.LOGIN);
        }
    }

	/// <summary>
	/// Sends without the blocking prompt.
	/// </summary>
	public void Send( string szMothedName,string text,DelegateResult execute)
    {
        StartCoroutine(OnPost(szMothedName, text, execute)); 
    }

    /// <summary>
    /// Goes through the prompt-aware OnPost even when bBarrierBox is false, which then behaves like
    /// the three-argument Send.
    /// </summary>
    public void Send(string szMothedName, string text, DelegateResult execute, bool bBarrierBox)
    {
        StartCoroutine(OnPost(szMothedName, text, execute, bBarrierBox));
    }

	public void Version(string szVersion,DelegateResult execute)
	{
        CSNetVersion nv = new CSNetVersion();
        nv.version = szVersion;
        Send(HttpMothed.VERSION, HttpProtocl.ConvertString<CSNetVersion>(nv), execute);
	}

    /// <summary>
    /// Shows the blocking prompt; the pwd value is masked in the request log by SECRET.
    /// </summary>
    public void Login(string mcno, string szUserName,string pwd, int nType, DelegateResult execute)
    {
        CSNetLogon logon = new CSNetLogon();
        logon.user = szUserName;
        logon.mcno = mcno;
        logon.usemc = nType;
        logon.pwd = pwd;
        Send(HttpMothed.LOGON, HttpProtocl.ConvertString<CSNetLogon>(logon), execute, true);
    }

    public void GetPlayerList( DelegateResult execute )
    {
        CSNetGetPlayerList getPlayer = new CSNetGetPlayerList();
        getPlayer.accountid = AccountID;
        Send(HttpMothed.GETPLAYER, HttpProtocl.ConvertString<CSNetGetPlayerList>(getPlayer), execute);
    }

    public void CreatePlayer( int nSex, string szName,DelegateResult execute )
    {
        CSNetCreatePlayer createplayer = new CSNetCreatePlayer();
        createplayer.accountid = AccountID;
        createplayer.sex = nSex;
        createplayer.name = szName;
        Send(HttpMothed.CREATCHAR, HttpProtocl.ConvertString<CSNetCreatePlayer>(createplayer), execute);
    }

    public void GetBag(long nID,DelegateResult execute)
    {
        CSNetGetBag bag = new CSNetGetBag();
        bag.accountid = AccountID;
        bag.pid = nID;
        Send(HttpMothed.GETBAG, HttpProtocl.ConvertString<CSNetGetBag>(bag), execute, true);
    }

    /// <summary>
    /// Joins the equipment ids with '|' and removes the trailing separator, so [3, 7] becomes
    /// "3|7". An empty list sends nothing and never calls execute.
    /// </summary>
    public void BuyItem(long nID, List<int> eqList, DelegateResult execute)
    {
        CSNetBuyItem buy = new CSNetBuyItem();
        buy.pid = nID;

        string equipID = string.Empty;

        foreach (int value in eqList)
        {
            equipID += value.ToString() + "|";
        }

        if (equipID.Length > 0)
        {
            buy.equipid = equipID.Remove(equipID.Length - 1);

            Send(HttpMothed.BUYITEM, HttpProtocl.ConvertString<CSNetBuyItem>(buy), execute, true);
        }
    }

    public void SwapEquip(long nID, string equip, DelegateResult execute)
    {
        CSNetSwapEquip swap = new CSNetSwapEquip();
        swap.pid = nID;
        swap.equip = equip;

        Send(HttpMothed.SWAPEQUIP, HttpProtocl.ConvertString<CSNetSwapEquip>(swap), execute, true);
    }

    public void GetMusicInfo(long nID, DelegateResult execute)
    {
        CSNetGetMusicInfo music = new CSNetGetMusicInfo();
        music.pid = nID;

        Send(HttpMothed.MUSICINFO, HttpProtocl.ConvertString<CSNetGetMusicInfo>(music), execute, true);
    }

    public void SingleBattle( long nID, int nMusicID, DelegateResult execute)
    {
        CSNetSingleBattle single = new CSNetSingleBattle();
        single.pid = nID;
        single.musicid = nMusicID;

        Send(HttpMothed.SINGLEBATTLE, HttpProtocl.ConvertString<CSNetSingleBattle>(single), execute, true);
    }

    public void Ready(long nID, DelegateResult execute)
    {
        CSNetReady ready = new CSNetReady();
        ready.pid = nID;

        Send(HttpMothed.READY, HttpProtocl.ConvertString<CSNetReady>(ready), execute);
    }

    public void Report(long nID,List<ReportItem> plist,DelegateResult execute)
    {
        CSNetReport report = new CSNetReport();
        report.pid = nID;
        report.plist = plist;

        Send(HttpMothed.REPORT, HttpProtocl.ConvertString<CSNetReport>(report), execute);
    }

    public void GetFriendList(long nID ,DelegateResult execute)
    {
        CSNetGetFriendList friend = new CSNetGetFriendList();
        friend.pid = nID;

        Send(HttpMothed.GETFRIEND, HttpProtocl.ConvertString<CSNetGetFriendList>(friend), execute, true);
    }

    public void GetBattleReport(long nID,DelegateResult execute)
    {
        CSNetGetBattleResult result = new CSNetGetBattleResult();
        result.pid = nID;

        Send(HttpMothed.BATTLEREPORT, HttpProtocl.ConvertString<CSNetGetBattleResult>(result), execute);
    }

    public void QuickBattle(long nID,DelegateResult execute)
    {
        CSQuickBattle quick = new CSQuickBattle();
        quick.pid = nID;

        Send(HttpMothed.QUICKBATTLE, HttpProtocl.ConvertString<CSQuickBattle>(quick), execute,true);
    }

    public void GetOpponetScore(long nID, DelegateResult execute)
    {
        CSNetOpponet oppo = new CSNetOpponet();
        oppo.pid = nID;

        Send(HttpMothed.OPPONETSCORE, HttpProtocl.ConvertString<CSNetOpponet>(oppo), execute);
    }

    public void FindPlayer(long nID,string szName ,DelegateResult execute)
    {
        CSFindPlayer find = new CSFindPlayer();
        find.pid = nID;
        find.name = szName;

        Send(HttpMothed.FINDPLAYER, HttpProtocl.ConvertString<CSFindPlayer>(find), execute,true);
    }

    public void ShakeFriend(long nID, double lat,double lng, DelegateResult execute)
    {
        CSNetShakeFriend shake = new CSNetShakeFriend();
        shake.pid = nID;
        shake.lat = lat;
        shake.lng = lng;

        Send(HttpMothed.SHAKEFRIEND, HttpProtocl.ConvertString<CSNetShakeFriend>(shake), execute,true);
    }

    /// <summary>
    /// Sends the same payload type as ShakeFriend; only the endpoint differs.
    /// </summary>
    public void SideFriend(long nID, double lat, double lng, DelegateResult execute)
    {
        CSNetShakeFriend shake = new CSNetShakeFriend();
        shake.pid = nID;
        shake.lat = lat;
        shake.lng = lng;

        Send(HttpMothed.SIDEPLAYER, HttpProtocl.ConvertString<CSNetShakeFriend>(shake), execute, true);
    }

    public void GetFriendReqList(long nID, DelegateResult execute)
    {
        CSNetReqList list = new CSNetReqList();
        list.pid = nID;

        Send(HttpMothed.GETREQUEST, HttpProtocl.ConvertString<CSNetReqList>(list), execute,true);
    }

    public void DeleteFriend(long nID,string szName,DelegateResult execute)
    {
        CSDeleteFriend del = new CSDeleteFriend();
        del.pid = nID;
        del.tgname = szName;

        Send(HttpMothed.DELETEFRIEND, HttpProtocl.ConvertString<CSDeleteFriend>(del), execute,true);
    }

    public void RequestFriend(long nID, string szName, DelegateResult execute)
    {
        CSRequestFriend req = new CSRequestFriend();
        req.pid = nID;
        req.tgname = szName;

        Send(HttpMothed.REQFRIEND, HttpProtocl.ConvertString<CSRequestFriend>(req), execute);
    }

    public void AnswerRequest(long nID, string szName,int nAns,DelegateResult execute)
    {
        CSAnswerRequest ans = new CSAnswerRequest();
        ans.pid = nID;
        ans.tgname = szName;
        ans.ans = nAns;

        Send(HttpMothed.ANSWER, HttpProtocl.ConvertString<CSAnswerRequest>(ans), execute);
    }

    public void SetLove(long nID, long nTarget, DelegateResult execute)
    {
        CSNetSetLove love = new CSNetSetLove();
        love.pid = nID;
        love.tgpid = nTarget;

        Send(HttpMothed.SETLOVE, HttpProtocl.ConvertString<CSNetSetLove>(love), execute);
    }

    public void RequestBuyProperty(long nId, int itemId, DelegateResult execute)
    {
        CSNetBuyProperty vCSNetBuyProperty = new CSNetBuyProperty();
        vCSNetBuyProperty.pid = nId;
        vCSNetBuyProperty.itemid = itemId;
        Send(HttpMothed.BUYPROPERTY, HttpProtocl.ConvertString<CSNetBuyProperty>(vCSNetBuyProperty), execute);
    }

    public void RequestVerityIap(long nId, String receipt,short isTest, DelegateResult execute)
    {
        CSNetVerityIap vCSNetVerityIap = new CSNetVerityIap();
        vCSNetVerityIap.pid = nId;
        vCSNetVerityIap.test = isTest;
        vCSNetVerityIap.receipt = receipt;
        Send(HttpMothed.VERITYIAP, HttpProtocl.ConvertString<CSNetVerityIap>(vCSNetVerityIap), execute);
    }

    public void UpdateChar(long nID, DelegateResult execute)
    {
        CSNetUpdateChar update = new CSNetUpdateChar();
        update.pid = nID;

        Send(HttpMothed.UPDATECHAR, HttpProtocl.ConvertString<CSNetUpdateChar>(update), execute);
    }

    public void RegistUsername(string username, string pwd,string uuid ,DelegateResult execute)
    {
        CSNetRegist vReg=new CSNetRegist();
        vReg.mcno=uuid;
        vReg.user = username;
        vReg.pwd = pwd;
        Send(HttpMothed.REGIST, HttpProtocl.ConvertString<CSNetRegist>(vReg), execute);
    }

    public void sendChat(long pid, ChatMsg msg, DelegateResult execute)
    {
        CSNetChat vSendText = new CSNetChat();
        vSendText.pid = pid;
        vSendText.tgname = msg.ChatTo;
        vSendText.msgtype = msg.Type;
        vSendText.msg=msg.ChatContent;
        Send(HttpMothed.SENDCHAT, HttpProtocl.ConvertString<CSNetChat>(vSendText), execute);
    }


    public void givePower(long pid, string targetName,DelegateResult execute)
    {
        CSNetGivePower vNetGivePower=new CSNetGivePower();
        vNetGivePower.pid=pid;
        vNetGivePower.tgname = targetName;
        Send(HttpMothed.GIVEPOWER, HttpProtocl.ConvertString<CSNetGivePower>(vNetGivePower), execute);
    }

    /// <summary>
    /// Reuses the CSNetGetBag payload with only pid set, as AcceptPowerAll and GetMessage do; its
    /// accountid is left unset here.
    /// </summary>
    public void GetPowerList(long pid,DelegateResult execute)
    {
        CSNetGetBag get = new CSNetGetBag();
        get.pid = pid;

        Send(HttpMothed.GETPOWERLIST, HttpProtocl.ConvertString<CSNetGetBag>(get), execute);
    }

    public void AcceptPower(long pid,long tgid,int time,DelegateResult execute)
    {
        CSNetAcceptpower accept = new CSNetAcceptpower();
        accept.pid = pid;
        accept.tgid = tgid;
        accept.time = time;
        Send(HttpMothed.ACCEPTPOWER, HttpProtocl.ConvertString<CSNetAcceptpower>(accept),execute);
    }
    public void AcceptPowerAll(long pid, DelegateResult execute)
    {
        CSNetGetBag get = new CSNetGetBag();
        get.pid = pid;

        Send(HttpMothed.ACCEPTPOWERALL, HttpProtocl.ConvertString<CSNetGetBag>(get), execute);        
    }

    public void requestChat(long pid, string  tgname,DelegateResult execute)
    {
        CSNetRequestChat request = new CSNetRequestChat();
        request.pid = pid;
        request.tgname = tgname;
        Send(HttpMothed.RECEIVECHAT, HttpProtocl.ConvertString<CSNetRequestChat>(request), execute);
    }

	public void GetRankList( long nID,int nRankID,int nPage,DelegateResult execute)
	{
        CSNetRank rank = new CSNetRank();
		rank.pid = nID;
        rank.rankid = nRankID;
        rank.page = nPage;

        Send(HttpMothed.RANK, HttpProtocl.ConvertString<CSNetRank>(rank), execute, true);
	}

    public void GetMessage(long nId, DelegateResult execute) 
    {
        CSNetGetBag get = new CSNetGetBag();
        get.pid = nId;

        Send(HttpMothed.GETMESSAGE, HttpProtocl.ConvertString<CSNetGetBag>(get), execute);
    }

    public void SignIn(long nID, DelegateResult execute)
    {
        CSNetSignIn signin = new CSNetSignIn();
        signin.pid = nID;

        Send(HttpMothed.SIGNIN, HttpProtocl.ConvertString<CSNetSignIn>(signin), execute);
    }

    public void MusicRank(long nID, int nMusicID, DelegateResult execute)
    {
        CSNetMusicRank req = new CSNetMusicRank();
        req.pid = nID;
        req.musicid = nMusicID;

        Send(HttpMothed.MUSICRANK, HttpProtocl.ConvertString<CSNetMusicRank>(req), execute);
    }

    public void Mdidiograph(long nID, string text, DelegateResult execute)
    {
        CSNetIdiograph sign = new CSNetIdiograph();
        sign.pid = nID;
        sign.idiograph = text;

        Send(HttpMothed.MDIDIOGRAPH, HttpProtocl.ConvertString<CSNetIdiograph>(sign), execute);
    }

    public void QueryVip(long nID,DelegateResult execute)
    {
        CSNetReq req = new CSNetReq();
        req.pid = nID;

        Send(HttpMothed.QUERYVIP, HttpProtocl.ConvertString<CSNetReq>(req), execute);
    }

    public void BuyVip(long nID, int vip, DelegateResult execute)
    {
        CSNetBuyVip req = new CSNetBuyVip();
        req.pid = nID;
        req.vip = vip;

        Send(HttpMothed.BUYVIP, HttpProtocl.ConvertString<CSNetBuyVip>(req), execute);
    }
  
    public void Mdhead(long nID, string text, DelegateResult execute)
    {
        CSNetHead req = new CSNetHead();
        req.pid = nID;
        req.head = text;

        Send(HttpMothed.MDHEAD, HttpProtocl.ConvertString<CSNetHead>(req), execute);
    }

    public void EnterDacne(long nID, int nType, DelegateResult execute)
    {
        CSEnterDance req = new CSEnterDance();
        req.pid = nID;
        req.roomtype = nType;

        Send(HttpMothed.ENTERDANCE, HttpProtocl.ConvertString<CSEnterDance>(req), execute,true);
    }

    public void CreateRoom(long nID,int nType,string szName,string pass ,DelegateResult execute)
    {
        CSCreateRoom req = new CSCreateRoom();
        req.pid = nID;
        req.roomtype = nType;
        req.roomname = szName;
        req.pass = pass;

        Send(HttpMothed.CREATEROOM, HttpProtocl.ConvertString<CSCreateRoom>(req), execute,true);
    }

    public void ExitRoom(long nID,DelegateResult execute)
    {
        CSExitRoom req = new CSExitRoom();
        req.pid = nID;

        Send(HttpMothed.EXITROOM, HttpProtocl.ConvertString<CSExitRoom>(req), execute,true);
    }

    /// <summary>
    /// The only request here that carries no player id, just the room type and page.
    /// </summary>
    public void RoomList(int nRoomType, int nPage, DelegateResult execute)
    {
        CSRoomList req = new CSRoomList();
        req.roomtype = nRoomType;
        req.page = nPage;

        Send(HttpMothed.ROOMLIST, HttpProtocl.ConvertString<CSRoomList>(req), execute);
    }

    public void RoomInfo(long nID, DelegateResult execute)
    {
        CSRoomInfo req = new CSRoomInfo();
        req.pid = nID;

        Send(HttpMothed.ROOMINFO, HttpProtocl.ConvertString<CSRoomInfo>(req), execute);
    }

    public void EnterRoom(long nID, int nRoomType, int nRoomID,string szPass, DelegateResult execute)
    {
        CSEnterRoom req = new CSEnterRoom();
        req.pid = nID;
        req.roomid = nRoomID;
        req.roomtype = nRoomType;
        req.roompass = szPass;

        Send(HttpMothed.ENTERROOM, HttpProtocl.ConvertString<CSEnterRoom>(req), execute,true);
    }

    public void PubChat(long nID, ChatMsg msg, DelegateResult execute)
    {
        CSNetPubChat req = new CSNetPubChat();
        req.pid = nID;
        req.msgtype = msg.Type;
        req.msg = msg.ChatContent;
        req.channel = msg.Channel;

        Send(HttpMothed.PUBCHAT, HttpProtocl.ConvertString<CSNetPubChat>(req), execute);
    }

    public void SubChat(long nID, int channel, int time, DelegateResult execute)
    {
        CSNetSubChat req = new CSNetSubChat();
        req.pid = nID;
        req.channel = channel;
        req.time = time;

        Send(HttpMothed.SUBCHAT, HttpProtocl.ConvertString<CSNetSubChat>(req), execute);
    }

    public void SetRoomMusic(long nID, int nMusicID, DelegateResult execute)
    {
        CSSetRoomMusic req = new CSSetRoomMusic();
        req.pid = nID;
        req.musicid = nMusicID;

        Send(HttpMothed.SETROOMMUSIC, HttpProtocl.ConvertString<CSSetRoomMusic>(req), execute);
    }

    public void OpenFight(long nID,DelegateResult execute)
    {
        CSOpenFight req = new CSOpenFight();
        req.pid = nID;

        Send(HttpMothed.OPENFIGHT, HttpProtocl.ConvertString<CSOpenFight>(req), execute);
    }

    public void OpenRoomFight(long nID, DelegateResult execute)
    {
        CSOpenRoomFight req = new CSOpenRoomFight();
        req.pid = nID;

        Send(HttpMothed.OPENROOMFIGHT, HttpProtocl.ConvertString<CSOpenRoomFight>(req), execute);
    }

    public void RoomOper(long nID, int nOperType, int nSeat, DelegateResult execute)
    {
        CSRoomoper req = new CSRoomoper();
        req.pid = nID;
        req.seat = nSeat;
        req.opertype = nOperType;

        Send(HttpMothed.ROOMOPER, HttpProtocl.ConvertString<CSRoomoper>(req), execute);
    }

    public void MinGame(long nID, DelegateResult execute)
    {
        CSNetReq req = new CSNetReq();
        req.pid = nID;

        Send(HttpMothed.MINGAME, HttpProtocl.ConvertString<CSNetReq>(req), execute);
    }

    /// <summary>
    /// Sends the login key under the blocking prompt; its value is masked in the request log by
    /// SECRET.
    /// </summary>
    public void LoginByVietnam(string userName, string key, DelegateResult execute)
    {
        CSLoginByVietnam req = new CSLoginByVietnam();
        req.user = userName;
        req.key = key;
        Send(HttpMothed.LOGINBYVIETNAM, HttpProtocl.ConvertString<CSLoginByVietnam>(req), execute ,true);
    }

    /// <summary>
    /// Callback type for downloads, which receive raw bytes instead of text.
    /// </summary>
    public delegate void DelegateBinaryResult(byte[] bytes);
    public void UploadSound(String fileid, byte[] data, DelegateResult execute)
    {
        StartCoroutine(_UploadSound(fileid, data, execute));
    }

    public void DownSound(String fileid, DelegateBinaryResult execute)
    {
        StartCoroutine(_DownSound(fileid, execute));
    }

    /// <summary>
    /// Uploads the bytes as a multipart file field named by fileid, always under the blocking
    /// prompt. A nonzero ret shows the localized alert but, unlike OnPost, has no code 46 handling;
    /// execute still receives the text.
    /// </summary>
    private IEnumerator _UploadSound(string fileid, byte[] data, DelegateResult execute)
    {
        Prompt.ShowBarrierBox();

        string curSendURL = ipURL + "/uploadsound";

        WWWForm wf = new WWWForm();
        wf.AddBinaryData("file", data, fileid);
        WWW ws = new WWW(curSendURL, wf);

        yield return ws;

        Prompt.HideBarrierBox();

        if (ws.error != null)
        {
            MessageBox.ShowAlertBox("Disconnected \n" + ws.error, OnErrorCode);
        }
        else
        {
            Debug.Log(">> Http Result :" + ws.text);
            if (ws.text.Length != 0)
            {
                int nRetCode = GetRet(ws.text);
                if (nRetCode != 0)
                {
                    string szErrorText = Internationalization.QueryLocalText(nRetCode);
                    if (szErrorText.Length > 0)
                    {
                        MessageBox.ShowAlertBox(szErrorText);
                    }
                }
                execute(ws.text);
            }
        }
    }

    /// <summary>
    /// Builds its JSON by string concatenation instead of HttpProtocl and logs it without masking.
    /// On success execute receives whatever bytes the server returned, with no ret check; on a
    /// transport error it is not called.
    /// </summary>
    private IEnumerator _DownSound(string fileid, DelegateBinaryResult execute)
    {
        Prompt.ShowBarrierBox();

        string curSendURL = ipURL + "/downsound";

        string text = "{\"fileid\":\"" + fileid + "\"}";

        Debug.Log(text);

        WWWForm wf = new WWWForm();
        wf.AddField("json", text);

        WWW ws = new WWW(curSendURL, wf);

        yield return ws;

        Prompt.HideBarrierBox();

        if (ws.error != null)
        {
            MessageBox.ShowAlertBox("Disconnected \n" + ws.error, OnErrorCode);
        }
        else
        {
            execute(ws.bytes);
        }
    }

    /// <summary>
    /// Passes the current base URL and the main player id, as decimal text, to the platform layer.
    /// </summary>
    public void SyncIPURL()
    {
        PlatformUtils.setServerIPURL(ipURL, Convert.ToString(PlayerManager.MainID));
    }

    void Awake()
    {
        mSession = this;
    }
    void OnDestroy()
    {
        mSession = null;
    }

    /// <summary>
    /// Callback for text responses; it receives the raw response body, ret field included.
    /// </summary>
    public delegate void DelegateResult(string text);
}
