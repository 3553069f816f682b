/*
 * Declares the JSON message shapes as plain classes whose lowercase public properties and list
 * fields are the JSON keys, and HttpProtocl turns any of them into text and back with LitJson's
 * JsonMapper. Most classes named CS carry a long pid plus request values. Every class named SC has
 * an int ret, most by deriving from NetResult and a few by declaring it themselves. Nested item
 * classes fill the lists, and two comparers give sort orders for battle results and rank entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base for requests that inherit pid, as CSNetBuyVip, CSNetPubChat and CSNetSubChat do, so their
/// serialized JSON includes pid alongside their own keys.
/// </summary>
public class CSNetReq{
public long pid {get;set;}
}
/// <summary>
/// Base that adds accountid; CSNetGetPlayerList sends nothing else, while CSNetCreatePlayer and
/// CSNetGetBag add their own keys to it.
/// </summary>
public class NetHead{
public int accountid {get;set;}
}
/// <summary>
/// Holds ret, the key every SC class here has, whether inherited from this class or declared again.
/// </summary>
public class NetResult{
public int ret {get;set;}
}
//login section ++
public class CSNetVersion{
public string version {get;set;}
}
public class CSNetLogon{
public int usemc {get;set;}
public string user {get;set;}
public string pwd {get;set;}
public string mcno {get;set;}
}
/// <summary>
/// Derives from NetResult, so one object holds ret along with accountid and username.
/// </summary>
public class SCNetLogon:NetResult{
public int accountid {get;set;}
public string username {get;set;}
}
//-- login section 

//player section ++
public class CSNetGetPlayerList:NetHead{
}
/// <summary>
/// Shared entry type for the SCNetGetPlayerList and SCNetCreatePlayer lists. power and lv are short
/// and sex and vip are byte, so values for those keys have to fit those types, for example 0 to 255
/// for a byte.
/// </summary>
public class PlayerInfo{
public string idiograph {get;set;}
public int playerid {get;set;}
public short power {get;set;}
public byte sex {get;set;}
public int money {get;set;}
public string equip {get;set;}
public string effect {get;set;}
public int gold {get;set;}
public int loveliness {get;set;}
public byte vip {get;set;}
public string name {get;set;}
public short lv {get;set;}
public int curexp {get;set;}
public int maxexp {get;set;}
public int winbattle {get;set;}
public string head { get; set; }
public int bugle { get; set; }
public int sbugle { get; set; }
}
public class SCNetGetPlayerList:NetResult{
/// <summary>
/// Initialized so that a response without a list key leaves an empty list rather than null. num is
/// a separate key, and nothing here ties it to list.Count.
/// </summary>
public List<PlayerInfo> list=new List<PlayerInfo>();
public int num {get;set;}
}
public class CSNetCreatePlayer:NetHead{
public int sex {get;set;}
public string name {get;set;}
}
public class SCNetCreatePlayer:NetResult{
public List<PlayerInfo> list=new List<PlayerInfo>();
public int num {get;set;}
}
//-- player section --

//bag section ++
public class CSNetGetBag:NetHead{
/// <summary>
/// Together with the accountid inherited from NetHead, a serialized request has both accountid and
/// pid keys.
/// </summary>
public long pid {get;set;}
}
public class BagItem{
public int itemid {get;set;}
public int time {get;set;}
}
public class SCNetGetBag:NetResult{
public List<BagItem> list=new List<BagItem>();
public int num {get;set;}
}
/// <summary>
/// Unlike CSNetGetBag this has no base class, so only pid and equipid are sent.
/// </summary>
public class CSNetBuyItem{
public long pid {get;set;}
public string equipid {get;set;}
}
public class SCNetBuyItem:NetResult{
public List<BagItem> list=new List<BagItem>();
public int money {get;set;}
public int gold {get;set;}
}
//-- bag section

//equip section ++
public class CSNetSwapEquip{
public long pid {get;set;}
public string equip {get;set;}
}
public class SCNetSwapEquip:NetResult{
public string curequip {get;set;}
}
//-- equip section

//battle section ++
public class CSNetGetMusicInfo{
public long pid {get;set;}
}
public class MusicInfo{
public int musicid {get;set;}
public int score {get;set;}
public int maxcombo {get;set;}
public int estimate {get;set;}
}
public class SCNetGetMusicInfo:NetResult{
public List<MusicInfo> list=new List<MusicInfo>();
public int num {get;set;}
}
public class CSNetSingleBattle{
public long pid {get;set;}
public int musicid {get;set;}
}
public class SCNetSingleBattle:NetResult{
public int musicid {get;set;}
}
public class CSNetReady{
public long pid {get;set;}
}
public class SCNetReady:NetResult{
}
public class ReportItem{
public int p {get;set;}
public int ret {get;set;}
}
public class CSNetReport{
public long pid {get;set;}
/// <summary>
/// An empty plist serializes as an empty JSON array rather than being left out.
/// </summary>
public List<ReportItem> plist=new List<ReportItem>();
}
public class SCNetReport:NetResult{
public int combo {get;set;}
public int score {get;set;}
}
public class CSNetGetBattleResult{
public long pid {get;set;}
}
public class BattleResultItem{
/// <summary>
/// retlist is a public field rather than a property; LitJson maps both, so it is read from the
/// retlist key the same way.
/// </summary>
public List<int> retlist=new List<int>();
public int estimate {get;set;}
public int exp {get;set;}
public int money {get;set;}
public string name {get;set;}
public int score {get;set;}
public int num {get;set;}
public int pid {get;set;}
public int combo {get;set;}
}
/// <summary>
/// Sorts the highest score first. Comparing a with score 300 to b with score 500 returns
/// 500.CompareTo(300) = 1, so a goes after b. Equal scores return 0, and List.Sort may leave them
/// in any order.
/// </summary>
public class BattleResultItemCompare:IComparer<BattleResultItem>
{
    public int Compare(BattleResultItem a, BattleResultItem b)
	{
		return b.score.CompareTo(a.score);
	}
}
public class SCNetGetBattleResult:NetResult{
public List<BattleResultItem> list=new List<BattleResultItem>();
}

//-- battle section

//friend section ++
public class CSNetGetFriendList{
public long pid {get;set;}
}
/// <summary>
/// Shared by SCNetGetFriendList, SCAnswerRequest and SCNetReqList; unlike PlayerInfo, lv and vip
/// are int here.
/// </summary>
public class FriendItem{
public string idiograph {get;set;}
public int lv {get;set;}
public string equip {get;set;}
public byte sex {get;set;}
public int vip {get;set;}
public string name {get;set;}
public int loveliness {get;set;}
public int isgive {get;set;}
}
public class SCNetGetFriendList:NetResult{
public List<FriendItem> list=new List<FriendItem>();
public int num {get;set;}
}
public class CSFindPlayer{
public long pid {get;set;}
public string name{get;set;}
}
/// <summary>
/// vip is short here, against byte in PlayerInfo and int in FriendItem, so each response type reads
/// that key into its own width.
/// </summary>
public class FindPlayerItem{
public string idiograph {get;set;}
public int lv {get;set;}
public int loveliness {get;set;}
public byte sex {get;set;}
public short vip {get;set;}
public string name {get;set;}
public string equip {get;set;}
}
public class SCFindPlayer:NetResult{
public List<FindPlayerItem> list=new List<FindPlayerItem>();
public int num {get;set;}
}
public class CSRequestFriend{
public long pid {get;set;}
public string tgname{get;set;}
}
public class CSAnswerRequest{
public long pid {get;set;}
public string tgname{get;set;}
public int ans{get;set;}
}
public class SCAnswerRequest:NetResult{
public List<FriendItem> list=new List<FriendItem>();
public int num {get;set;}
}
/// <summary>
/// lat and lng are doubles written as JSON numbers; no range is checked here.
/// </summary>
public class CSNetShakeFriend
{
	public long pid {get;set;}
	public double lat {get;set;}
	public double lng {get;set;}
}
public class ShakePlayerItem{
public string idiograph {get;set;}
public int lv {get;set;}
public int loveliness {get;set;}
public byte sex {get;set;}
public short vip {get;set;}
public string name {get;set;}
public string equip {get;set;}
	public double distance{get;set;}
}
public class SCNetShakeFriend:NetResult{
public List<ShakePlayerItem> list=new List<ShakePlayerItem>();
public int num {get;set;}
}

public class CSNetReqList
{
	public long pid {get;set;}
}
public class SCNetReqList:NetResult{
		public List<FriendItem> list=new List<FriendItem>();
		public int num {get;set;}
}

public class CSDeleteFriend{
public long pid {get;set;}
public string tgname{get;set;}
}
public class SCDeleteFriend:NetResult
{
	public string name{get;set;}
}
//-- friend section

//quick battle ++
public class CSQuickBattle{
public long pid {get;set;}
}
public class BattlePlayer{
	public short lv {get;set;}
	public byte sex {get;set;}
	public short vip {get;set;}
	public string name {get;set;}
	public string equip {get;set;}
	public int pid {get;set;}
}
public class SCQuickBattle:NetResult
{
	public List<BattlePlayer> list=new List<BattlePlayer>();
	public int musicid {get;set;}
	public int num {get;set;}
}
public class CSNetOpponet
{
	public long pid {get;set;}
}
public class OpponetResultItem
{
	public int score {get;set;}
	public string name {get;set;}	
	public int pid{get;set;}
	public int num{get;set;}
}
public class SCNetOpponet:NetResult
{
	public List<OpponetResultItem> list=new List<OpponetResultItem>();
}
//-- quick battle

//set love ++
public class CSNetSetLove{
public long pid {get;set;}
public long tgpid {get;set;}
}
//-- set love

//buy prop ++
public class CSNetBuyProperty{
public long pid {get;set;}
public int itemid {get;set;}
}
public class SCNetBuyProperty:NetResult{
public int money {get;set;}
public int gold {get;set;}
public int val {get;set;}
public int type {get;set;}
}
//-- buy prop

//verify iap order ++
public class CSNetVerityIap{
public long pid {get;set;}
public short test {get;set;}
public string receipt {get;set;}
}
/// <summary>
/// Declares ret itself instead of deriving from NetResult. Its JSON has the same ret key, but it
/// cannot be passed where a NetResult is expected.
/// </summary>
public class SCNetVerityIap{
public int ret {get;set;}
public int gold {get;set;}
}
//-- verify iap order

//update character ++
public class CSNetUpdateChar{
public long pid {get;set;}
}
/// <summary>
/// Also declares its own ret rather than deriving from NetResult.
/// </summary>
public class SCNetUpdateChar{
public int ret {get;set;}
public short power {get;set;}
public int powertime {get;set;}
public short lv {get;set;}
public int money {get;set;}
public int gold {get;set;}
public int vip {get;set;}
public int curexp {get;set;}
public int maxexp {get;set;}
public string equip {get;set;}
}
//-- update character

//regist
	
public class CSNetRegist{
public string mcno {get;set;}
public string user {get;set;}
public string pwd {get;set;}
}

//chat
public class CSNetChat{
public long pid {get;set;}
public string tgname {get;set;}
public short msgtype {get;set;}
public string msg {get;set;}
public int channel {get;set;}
}
public class SCNetSendChat{
public int ret {get;set;}
public int time {get;set;}
public string chatid {get;set;}
public int type {get;set;}
public int val {get;set;}
}
//chat	
	
//power	
public class CSNetGivePower{
public long pid {get;set;}
public string tgname {get;set;}
}
/// <summary>
/// ret is declared directly after the list field; key order in the JSON does not matter when
/// LitJson reads it.
/// </summary>
public class SCNetPowerList{
public List<SPower> list=new List<SPower>();
public int ret {get;set;}
public int num {get;set;}
}
public class SPower{
public string givename {get;set;}
public int givetime {get;set;}
public int givepid {get;set;}
}
public class CSNetAcceptpower{
public long pid {get;set;}
public long tgid {get;set;}
public int time {get;set;}
}	
	//get chat
public class CSNetRequestChat{
public long pid {get;set;}
public string tgname {get;set;}
}
/// <summary>
/// The list field is named chat, so the JSON key is chat rather than list; SCNetSubChat uses the
/// same SCChatMsg shape under the same key.
/// </summary>
public class SCNetChat{
public List<SCChatMsg> chat =new List<SCChatMsg>();
	public int ret{get;set;}
}
public class SCChatMsg{
public string msg {get;set;}
public int time {get;set;}
public short chattype {get;set;}
public string chatid {get;set;}
public string chatname {get;set;}
}
//power	
	
	//rank	
public class CSNetRank{
public long pid {get;set;}
public int rankid {get;set;}
public int page {get;set;}
}
public class RankItem{
public string equip {get;set;}
public int score {get;set;}
public int lv {get;set;}
public int rank {get;set;}
public string name {get;set;}
public int sex {get;set;}
public int vip {get;set;}
}
/// <summary>
/// Sorts by rank ascending, so rank 1 comes before rank 3 because 1.CompareTo(3) is negative. This
/// is the reverse direction of BattleResultItemCompare, which puts larger scores first.
/// </summary>
public class RankItemCompare:IComparer<RankItem>
{
	public int Compare(RankItem a,RankItem b)
	{
		return a.rank.CompareTo(b.rank);
	}
}
public class SCNetRank:NetResult{
public List<RankItem> list=new List<RankItem>();
public int num {get;set;}
public int myrank {get;set;}
}

public class SCNetPower{
public int ret {get;set;}
public short power {get;set;}
}
public class SCNetAcceptPower{
public int ret {get;set;}
public int givetime {get;set;}
public int giveid {get;set;}
public short power {get;set;}
}
	/// <summary>
	/// chat is a list of ChatMsgNum and friend a FriendReqNum, both pre-created. An absent key
	/// therefore leaves an empty list, or a FriendReqNum with appli 0, instead of null.
	/// </summary>
	public class SCNetMessage{
public int ret {get;set;}
public int givepower {get;set;}
		public List<ChatMsgNum> chat=new List<ChatMsgNum>();
		public FriendReqNum friend=new FriendReqNum();
		public int signin{get;set;}		
	}
	public class ChatMsgNum{
		public string name{get;set;}
		public int num{get;set;}
	}
	public class FriendReqNum{
		public int appli{get;set;}
	}
	
	
//Sign in
public class CSNetSignIn{
public long pid {get;set;}
		}
public class SCNetSignIn:NetResult{
public int signin {get;set;}
			public int money {get;set;}
public int gold {get;set;}
		}
//Sign0	
	//Rank
	public class CSNetMusicRank{
public long pid {get;set;}
public int musicid {get;set;}
}
public class MusicRankItem{
public string name {get;set;}
public int maxcombo {get;set;}
public int musicid {get;set;}
public int estimate {get;set;}
public int score {get;set;}
}
public class SCNetMusicRank:NetResult{
public List<MusicRankItem> list=new List<MusicRankItem>();
public int num {get;set;}
}
	//rank0
	
	//save idiograph
	public class CSNetIdiograph{
		public long pid {get;set;}
		public string idiograph {get;set;}
	}
	public class SCNetIdiograph:NetResult{
		public string idiograph {get;set;}
	}
	//save idiograph0
	
	//save head img
    public class CSNetHead
    {
		public long pid {get;set;}
		public string head {get;set;}
    }
	public class SCNetHead:NetResult{
		public string head {get;set;}
	}
	
//vip
public class SCNetQueryVip{
public int ret {get;set;}
public int overplus {get;set;}
}
/// <summary>
/// Inherits pid from CSNetReq, so its JSON has both pid and vip keys.
/// </summary>
public class CSNetBuyVip:CSNetReq{
public int vip {get;set;}
}
public class SCNetBuyVip:NetResult{
public int gold {get;set;}
public int money {get;set;}
public int vip {get;set;}
public int overplus {get;set;}
}
//vip0
	
	//build room
	public class CSEnterDance{
		public long pid {get;set;}
		public int roomtype {get;set;}
	}
	public class CSEnterRoom{
		public long pid {get;set;}
		public int roomtype {get;set;}
		public int roomid {get;set;}
		public string roompass {get;set;}
	}
	public class CSCreateRoom{
		public long pid {get;set;}
		public int roomtype {get;set;}
		public string roomname {get;set;}
		public string pass {get;set;}
	}
	public class SCCreateRoom:NetResult{
		public string roomname {get;set;}
		public int roomid {get;set;}
		public int roomtype {get;set;}
		public string pass {get;set;}
	}
	public class CSExitRoom{
		public long pid {get;set;}
	}
	
	public class CSRoomList{
		public int roomtype {get;set;}
		public int page {get;set;}
	}
	public class RoomItem{
		public int ispass {get;set;}
		public int playernum {get;set;}
		public string name {get;set;}
		public int id {get;set;}
	}
	public class SCRoomList:NetResult{
		public List<RoomItem> list=new List<RoomItem>();
		public int roomtype {get;set;}
		public int curpage {get;set;}
		public int maxpage {get;set;}
	}
	
	public class CSRoomInfo{
		public long pid {get;set;}
	}
	public class RoomPlayer{
		public short lv {get;set;}
		public byte sex {get;set;}
		public int vip {get;set;}
		public string playername {get;set;}
		public string equip {get;set;}
		public int pid {get;set;}
	}
	public class SeatInfo{
		public int seat {get;set;}
		public int isopen {get;set;}
		public int status {get;set;}
		/// <summary>
		/// player has no initializer, so it stays null when the JSON omits the key or sends null.
		/// Check it before reading lv or equip.
		/// </summary>
		public RoomPlayer player {get;set;}
	}
	public class SCRoomInfo:NetResult{
		public List<SeatInfo> seatlist=new List<SeatInfo>();
		public int masterid {get;set;}
		public int roomid {get;set;}
		public int playernum {get;set;}
		public int musicid {get;set;}
		public string roomname {get;set;}
		public int playstatus {get;set;}
	}
	
	public class CSSetRoomMusic{
		public long pid {get;set;}
		public int musicid {get;set;}
	}
	public class CSOpenFight{
		public long pid {get;set;}
	}
	
	/// <summary>
	/// channel and msgtype are ints here, while CSNetChat sends msgtype as short; pid comes from
	/// CSNetReq.
	/// </summary>
	public class CSNetPubChat:CSNetReq{
		public int msgtype {get;set;}
		public string msg {get;set;}
		public int channel {get;set;}
	}
	
	public class CSNetSubChat:CSNetReq
	{
		public int channel {get;set;}
		public int time {get;set;}
	}
	public class SCNetSubChat:NetResult
	{
		public int channel{get;set;}
		public int time{get;set;}
		public List<SCChatMsg> chat =new List<SCChatMsg>();
	}
	
	public class CSOpenRoomFight
	{
		public long pid {get;set;}
	}
	public class RoomFightItem{
		public short lv {get;set;}
		public string equip {get;set;}
		public byte sex {get;set;}
		public int vip {get;set;}
		public string name {get;set;}
		public int pid {get;set;}
	}
	public class SCOpenRoomFight:NetResult{
		public List<RoomFightItem> list=new List<RoomFightItem>();
		public int musicid {get;set;}
		public int num {get;set;}
	}
	
	//room oper
	public class CSRoomoper
	{
		public long pid {get;set;}
		public int opertype {get;set;}
		public int seat {get;set;}
	}
	

//Vietnam
public class CSLoginByVietnam{
public string user {get;set;}
public string key {get;set;}
}
//Vietnam0	
	public class HttpProtocl
	{
		/// <summary>
		/// Serializes every public property and field, inherited ones included, into a JSON string;
		/// null strings or lists are written as JSON null.
		/// </summary>
		public static string ConvertString<T>(T t)
		{
			return LitJson.JsonMapper.ToJson(t);
		}
		
		/// <summary>
		/// Builds a T through its parameterless constructor and sets the members whose names match
		/// keys in text. Members whose key is absent keep their initial values, such as the
		/// pre-created empty lists.
		/// </summary>
		public static T ConvertObject<T>(string text) 
		{
			 return LitJson.JsonMapper.ToObject<T>(text);
		}
	}
