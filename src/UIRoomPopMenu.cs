/*
 * Handles the popup shown over another player's seat, offering a friend request, a kick and
 * passing on the master role. UIRoom.OnModelClick adds it and then sets Master, Nick and Seat.
 * Each button sends its request and destroys the popup at once, without waiting for the reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRoomPopMenu : MonoBehaviour {

	public const string BTNFRIEND	= "BTNFRIEND";
	public const string BTNKICKOUT	= "BTNKICKOUT";
	public const string BTNRISE 	= "BTNRISE";
	
	private Dictionary<string, GameObject> dValue	= new Dictionary<string, GameObject>();
	
	public string Nick { get; set; }
	
	public int Seat { get; set; }
	
	/// <summary>
	/// Enables or disables only the buttons cached in dValue, namely BTNKICKOUT and BTNRISE;
	/// BTNFRIEND is not affected. It relies on Awake having filled dValue, which Unity runs during
	/// AddComponent on an active object, before UIRoom sets this.
	/// </summary>
	public bool Master
	{
		set
		{
			foreach(KeyValuePair<string, GameObject> pair in dValue)
			{
				UIButton btn = pair.Value.GetComponent<UIButton>();
				if(btn)
				{
					btn.isEnabled = value;
				}
			}
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		string[] hideItemArray = { BTNKICKOUT, BTNRISE };
		foreach( string item in hideItemArray )
		{
			GameObject goItem = GameObject.Find(item);
			if(goItem)
			{
				dValue.Add(item, goItem);
			}
		}
		
		GameSupport.RegisterClickedEvent(BTNFRIEND, OnFriend);
		GameSupport.RegisterClickedEvent(BTNKICKOUT, OnKickOut);
		GameSupport.RegisterClickedEvent(BTNRISE, OnRise);
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	// 请求成为好友
	private void OnFriend(GameObject goSend)
	{
		GameSupport.GetHttpSession().RequestFriend(PlayerManager.MainID, Nick, OnRequestResult);	
		
		Destroy(gameObject);
	}
	
	private void OnRequestResult(string text)
	{
		NetResult item = HttpProtocl.ConvertObject<NetResult>(text);
		if(item.ret == 0)
		{
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10018), null, null);
		}
	}
	
	// 踢出房间
	private void OnKickOut(GameObject goSend)
	{
	    // Code 2 matches UIRoom's kick operation, and Seat selects the player it applies to.
	    GameSupport.GetHttpSession().RoomOper(PlayerManager.MainID, /*kick*/2, Seat, OnKickoutResult);
		
		Destroy(gameObject);
	}
	
	private void OnKickoutResult(string text)
	{
	}
	
	// 升为房主
	private void OnRise(GameObject goSend)
	{
		GameSupport.GetHttpSession().RoomOper(PlayerManager.MainID, /*master*/3, Seat, OnRGiveMasterResult);
		
		Destroy(gameObject);
	}
	
	private void OnRGiveMasterResult(string text)
	{
	}
}
