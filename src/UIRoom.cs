/*
 * Runs the room screen. It caches the room's controls and its four seat anchors, polls the server
 * for room state every second and keeps local players, their models and seat nameplates in step
 * with it. Each poll result flows from OnRoomInfoResult into Invalidate for the room and song
 * labels, ResetSeat and PlayerManager for seat occupants, UpdateDownloadTask and the DownloadEquip
 * coroutine for model assets, and UpdateHeadTitle for nameplates. Button handlers send exit,
 * ready, start and bag requests over the HTTP session. A positive playstatus leads to
 * OnOpenRoomFightResult, which rebuilds the player list and loads the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRoom : MonoBehaviour
{			
	private const string BTNRETURN 		= "BTNRETURN";	
	private const string BTNMODIFY		= "BTNMODIFY";
	private const string BTNAPPLY 		= "BTNAPPLY";
	private const string BTNTRY 		= "BTNTRY";
	private const string BTNSTART 		= "BTNSTART";
	
	private const string SINGERNAME		= "SINGERNAME";
	private const string SONGNAME 		= "SONGNAME";	
	private const string MUSICICON		= "MUSICICON";
	
	private const string STAND			= "STAND";
	// 玩家名字
	private const string PLAYERNAME		= "PLAYERNAME";	
	private const string STARTORREADY	= "STARTORREADY";	
	
	// 房间名
	private const string ROOMNAME		= "ROOMNAME";
	// 房间ID
	private const string ROOMNUM		= "ROOMNUM";

	// 难度
	private const string DIFFTEXT		= "DIFFTEXT";

	//玩家个人信息
	private const string PLAYERINFOR  = "PLAYERINFOR";
	
	private PlayerManager	plMgr 				= null;
	/// <summary>
	/// Mirrors whether the main player's seat status was 1 in the last poll. OnRoomStart uses it to
	/// choose between ready and cancel-ready, and it changes only when a poll result arrives.
	/// </summary>
	private	bool			isReady				= false;
	
	/// <summary>
	/// Room controls found by scene-wide name in Awake; ActiveUI shows or hides all of them
	/// together.
	/// </summary>
	private Dictionary<string,GameObject>	dHide = new Dictionary<string, GameObject>();
	private Dictionary<int, GameObject>		dPlayer = new Dictionary<int, GameObject>();
	// 座位上NGUIText
	private Dictionary<int,Transform>		dStand = new Dictionary<int, Transform>();
	
	/// <summary>
	/// Pending asset URL lists keyed by player ID. A key is present while that player's
	/// DownloadEquip coroutine runs, which keeps UpdateDownloadTask from starting a second one for
	/// the same player.
	/// </summary>
	private	Dictionary<int,List<string>>	dTask = new Dictionary<int, List<string>>();
	
    /// <summary>
    /// Values sent as the operation code of RoomOper; UIRoomPopMenu sends 2 and 3 as literals that
    /// match kick and master.
    /// </summary>
    private enum opt
    {
        cancelReady = 0,	//取消准备
        ready = 1,			//发送准备
        kick = 2,			//发送踢出
        master =3,			//发送房主
    }
	
	/// <summary>
	/// Set from each successful room poll and compared with PlayerManager.MainID to decide whether
	/// the start button opens the fight or toggles ready.
	/// </summary>
	public long MasterID {get; set;}
	
	/// <summary>
	/// Indexed by MusicItem.Diff in Invalidate, so Diff must be 0, 1 or 2.
	/// </summary>
	private	static string[] aryDif =
	{
		"UI_MusicInfo03", //easy
		"UI_MusicInfo05", //hard
		"UI_MusicInfo04"  //vgy
	};
	
	// Use this for initialization
	void Awake ()
	{
		string[] hideItemArray = { BTNRETURN, BTNMODIFY, BTNAPPLY, BTNTRY, BTNSTART,
			SINGERNAME, SONGNAME, MUSICICON };
		foreach( string item in hideItemArray )
		{
			GameObject goItem = GameObject.Find(item);
			if(goItem)
			{
				dHide.Add(item, goItem);
			}
		}
		
		GameSupport.RegisterClickedEvent(BTNRETURN, OnRoomReturn);
		GameSupport.RegisterClickedEvent(BTNMODIFY, OnRoomModify);
		GameSupport.RegisterClickedEvent(BTNTRY, OnRoomTry);
		GameSupport.RegisterClickedEvent(BTNSTART, OnRoomStart);
		
		GameObject goStand = GameObject.Find(STAND);
		if(goStand)
		{		
			// Seat anchors are children of STAND named 1 to 4. A seat with no anchor is left out
			// of dStand, and a player on it is never positioned or given a nameplate.
			for( int i = 1; i <= 4; ++i)
			{
				Transform transform = goStand.transform.Find(i.ToString());
				if(transform)
				{
					dStand.Add(i, transform);
				}
			}
		}
		
		plMgr = GameSupport.GetPlayerManager();
		if(!plMgr)
		{
			throw new System.NullReferenceException();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if(MiniChat.miniChat == null)
		{
			MiniChat.Create();
		}
		
		isReady = false;
		// The first poll runs after 0.45 seconds and then once a second; chat is pulled after 1
		// second and then every 5 seconds.
		InvokeRepeating("OnUptateRoomInfo", 0.45f, 1f);
		
		ChatContents.cChat.ResetTime((int)UIChatInput.Channel.Room);
		InvokeRepeating("OnGetChat", 1f, 5.0f);
		
		PlayerManager playerMgr = GameSupport.GetPlayerManager();
		if(!playerMgr)
		{
			throw new System.NullReferenceException();
		}
		
		// Players already in the manager when the screen starts get the room's 0.45 scale and a
		// 180 degree turn about the vertical axis.
		foreach (KeyValuePair<long, GameObject> pair in playerMgr.PlayerList) 
		{
			Player player = pair.Value.GetComponent<Player>();
			if(player)
			{
				player.SetScale(Vector3.one * 0.45f);
				player.SetEulerAngles(new Vector3(0,180,0));
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Runs every second frame and snaps each player model to its seat anchor, so a model
		// follows its player's Seat soon after a poll changes it.
		if(Time.frameCount % 2 == 0)
		{
			foreach (KeyValuePair<long, GameObject> pair in plMgr.PlayerList) 
			{
				Player player = pair.Value.GetComponent<Player>();
				if(player && dStand.ContainsKey(player.Seat))
				{
					player.SetPostion(dStand[player.Seat].position);
				}
			}
		}
	}
	
	// Called when the script component has been disable from alive to dead
	void OnDestroy()
	{
		// Stops any DownloadEquip coroutines still waiting on downloads.
		StopAllCoroutines();
	}
	
	private void SetText(string szName, string text)
	{
		GameObject obj = GameObject.Find(szName);
		if(obj)
		{
			UILabel label = obj.GetComponent<UILabel>();
			if(label)
			{
				label.text = text;
			}
		}
	}
	
	private void SetImage(string szName, string text)
	{
		GameObject obj = GameObject.Find(szName);
		if(obj)
		{
			UISprite sprite = obj.GetComponent<UISprite>();
			if(sprite)
			{
				sprite.spriteName = text;
			}
		}
	}
	
	// download
	private void UpdateDownloadTask(int nID,
		string szEquip,
		int nSex)
	{	
		// A player already in dTask is skipped until the current download finishes, even if the
		// equipment text has changed since.
		if(!dTask.ContainsKey(nID))
		{
			List<string> listDL = new List<string>();
			listDL.Add(WUrl.GetSkeletonURL(nSex.ToString()));
			
			// Equipment arrives as IDs joined by '|', with empty pieces dropped. For example
			// "101|205|" gives IDs 101 and 205, so the list holds the skeleton URL, two equipment
			// URLs and the standing action URL in that order.
			string[] aryEquip = szEquip.Split(new char[]{'|'}, System.StringSplitOptions.RemoveEmptyEntries);
			foreach( string equip in aryEquip )
			{
				EquipItem equipItem = GameSupport.GetEquipManager().Query(System.Convert.ToInt32(equip));
				listDL.Add(WUrl.GetEquipURL(equipItem.Name));
			}
			// The standing action differs by gender: NvStand for GENDER.FEMALE, NanStand for any
			// other value.
			listDL.Add(WUrl.GetActionURL(nSex==(int)GENDER.FEMALE?"NvStand":"NanStand"));
			
			dTask.Add(nID, listDL);
			StartCoroutine( DownloadEquip(nID));
		}
	}
	
	private IEnumerator DownloadEquip(int nID)
	{
		ResourceManager resMgr = GameSupport.GetResourceManager();
		if(!resMgr)
		{
			throw new System.NullReferenceException();
		}
		
		foreach( string url in dTask[nID] )
		{
			// URLs the resource manager already holds are skipped. The rest are fetched one after
			// another with cache version 0, and each is stored before the next starts.
			if(!resMgr.Exist(url))
			{
				WWW ws = WWW.LoadFromCacheOrDownload(url, 0);
				yield return ws;
				
				resMgr.AddResource(url, ws);
			}
		}
		
		// Removing the entry lets a later poll queue a new download for this player.
		dTask.Remove(nID);
		
		Player player = plMgr.GetPlayer(nID);
		if(player)
		{
			// A player without a model is assembled at the origin with the room scale and
			// rotation, then given the click handler if assembly produced a model. A player who
			// already has one only gets each equipment ID from Equip applied again.
			if(!player.IsModle())
			{
				if(player.Assemble(Vector3.zero,
								Vector3.one * 0.45f,
								new Vector3(0, 180, 0)))
				{	
					player.ActiveWithMouse();
					
					if(player.IsModle())
					{					
						player.Modle.GetComponent<SpinWithMouse>().onClick = OnModelClick;
					}
				}
			}
			else
			{							
				string[] aryEquip = player.Equip.Split(new char[]{'|'}, System.StringSplitOptions.RemoveEmptyEntries);
				foreach( string s in aryEquip )
				{
					player.AppEquip(System.Convert.ToInt32(s));
				}
								
				player.Modle.GetComponent<SpinWithMouse>().onClick = OnModelClick;
			}
			
			// Scale and rotation are reapplied in both branches to match the pose Start gives
			// existing players.
			player.SetScale(Vector3.one * 0.45f);
			player.SetEulerAngles(new Vector3(0,180,0));
		}
	}
	
	private void OnUptateRoomInfo()
	{
		GameSupport.GetHttpSession().RoomInfo(PlayerManager.MainID, OnRoomInfoResult);
	}

	private void OnRoomInfoResult(string text)
	{
		// Any exception while handling the result, including a parse failure or a missing manager,
		// is caught and dropped, so the next poll simply tries again.
		try
		{
			SCRoomInfo info = HttpProtocl.ConvertObject<SCRoomInfo>(text);
			// ret 0 means the room state is valid. Any other value is handled like leaving the
			// room and sends the player back to the menu.
			if(0 == info.ret)
			{
		        Invalidate(info);
				
				PlayerManager playerMgr = GameSupport.GetPlayerManager();
				if(!playerMgr)
				{
		            throw new System.NullReferenceException();
				}
				
				// MasterID is assigned before the seat loop because UpdateHeadTitle reads it to
				// show the host sprite.
				MasterID = info.masterid;
				
		        foreach (SeatInfo item in info.seatlist)
		        {
					// For every seat whose isopen is not 2, the player on it and its plate are
					// removed first, unless the same player still sits there. An occupant is then
					// added back below.
					if(2 != item.isopen)
					{
						ResetSeat(playerMgr, item.seat, item.player.pid);
					}					

		            // A pid of 0 marks an empty seat. Such a seat only goes through ResetSeat,
		            // where a player still recorded there is removed.
		            if (0 != item.player.pid)
		            {                    
		                if (!playerMgr.Exsit(item.player.pid))
		                {
		                    Player p = playerMgr.AddPlayer(item.player.pid, item.player.sex, item.player.playername, item.player.lv);
		                    if(!p)
		                    {
		                        throw new System.NullReferenceException();
		                    }
		                }
		
		                Player player = playerMgr.GetPlayer(item.player.pid);
		                if(player)
		                {
		                    player.Seat = item.seat;
		                    player.Status = item.status;
		                    player.Vip = item.player.vip;
							
							// A download is queued when the player has no model yet or the server
							// reports different equipment; while one is still running for the same
							// player, UpdateDownloadTask ignores the call.
							if(!player.IsModle() || player.Equip != item.player.equip)
							{
								player.Equip = item.player.equip;
								player.CurEquip = item.player.equip;
								UpdateDownloadTask(item.player.pid,
														item.player.equip,
														item.player.sex);
							}
							
		                    if(PlayerManager.MainID == item.player.pid)
		                    {
		                        // For the main player the start button text is 10048 when they are
		                        // master, otherwise 10049 when their status is 1 and 10047 when it
		                        // is not.
		                        SetText(STARTORREADY,
		                            Internationalization.QueryLocalText(info.masterid == PlayerManager.MainID ? 10048 : (item.status == 1 ? 10049 : 10047)));
		                        isReady = ((item.status == 1) ? true : false);
		                    }
							
							UpdateHeadTitle(player, info.masterid);
		                }
		            }
		        }
				
				// A positive playstatus asks the server to open the fight; the scene change
				// happens in OnOpenRoomFightResult.
				if(info.playstatus > 0)
				{
					GameSupport.GetHttpSession().OpenRoomFight(PlayerManager.MainID,
						OnOpenRoomFightResult);
				}
			}
			else
			{
				OnExitRoomResult(string.Empty);
			}
		}
		catch(System.Exception)
		{
		}
	}
	
	// 重置当前座位角色

	private void ResetSeat(PlayerManager mgr, int nSeat, long nStay)
	{
		// 移除Item
		foreach (KeyValuePair<long, GameObject> pair in mgr.PlayerList)
		{
			Player player = pair.Value.GetComponent<Player>();
			// Only the first player found in the seat whose ID is not nStay is removed. The loop
			// stops right after mgr.Remove, so PlayerList is not enumerated past the change.
			if(player.Seat == nSeat && player.ID != nStay)
			{
				if(dStand.ContainsKey(player.Seat))
				{
					Transform transform = dStand[player.Seat].Find(UIRoom.PLAYERNAME);
					if(transform)
					{
						Transform child =transform.Find("UIROOMPLAYER");
						if(child)
						{
							// Destroying the UIROOMPLAYER plate lets UpdateHeadTitle create a
							// fresh one for the next occupant.
							GameObject.Destroy(child.gameObject);
						}
					}
				}			
				mgr.Remove(player.ID);
				break;
			}
		}
	}
	
	private void Invalidate(SCRoomInfo info)
	{
		SetText(ROOMNAME, info.roomname);
		SetText(ROOMNUM, info.roomid.ToString());
		
		MusicItem music = GameSupport.GetMusicManager().Query(info.musicid);
		// DIFFTEXT is a sprite, so the difficulty is shown by a sprite name taken from aryDif.
		SetImage(DIFFTEXT,aryDif[music.Diff]);		
		SetText(SONGNAME, music.Text);
		SetImage(MUSICICON, music.Icon);
	}
	
	private void UpdateHeadTitle(Player p,int nMasterID)
	{
		if(dStand.ContainsKey(p.Seat))
		{
			Transform transform = dStand[p.Seat].Find(UIRoom.PLAYERNAME);
			if(transform)
			{
				Transform childObj = transform.Find("UIROOMPLAYER");
				
				GameObject obj;
				// The plate is created once per seat anchor and named UIROOMPLAYER, the name both
				// this method and ResetSeat look up to find it again.
				if(!childObj)
				{					
					GameObject prefab = Resources.Load("UIROOMPLAYER", typeof(GameObject)) as GameObject;
					if(!prefab)
					{
						throw new System.NullReferenceException();
					}
					obj = NGUITools.AddChild(transform.gameObject,prefab);
					
					if(obj)
					{
						UINick item = obj.AddComponent<UINick>();
						if(!item)
						{
							throw new System.NullReferenceException();
						}
						
						obj.name = "UIROOMPLAYER";
					}
					
					// Unloads assets no longer referenced now that the prefab has been copied.
					Resources.UnloadUnusedAssets();
				}
				else
				{
					obj = childObj.gameObject;
				}
				
				UINick nick = obj.GetComponent<UINick>();
				if(nick)
				{
					nick.Nick = p.Nick;
					nick.Master = (MasterID == p.ID);
					nick.Title = p.Lev.ToString();
					nick.Vip = p.Vip;
					
					// Ready is written only for non-masters. The master's plate keeps the ready
					// sprite hidden because the Master setter above clears it.
					if(p.ID != nMasterID)
					{
						nick.Ready = (p.Status == 1)?true: false;
					}
				}
			}
		}
	}
	
	private void OnOpenRoomFightResult(string text)
	{
		SCOpenRoomFight info = HttpProtocl.ConvertObject<SCOpenRoomFight>(text);
		if(0 == info.ret)
		{
			PlayerManager playerMgr = GameSupport.GetPlayerManager();
		    if(!playerMgr)
			{
	            throw new System.NullReferenceException();
			}
			
			Player p = playerMgr.GetMain();
			if(p)
			{
				p.MusicID = info.musicid;
			}
			
			// After Destroy(false) the players for the game scene are added again from the fight
			// list, each with its equipment text set.
			playerMgr.Destroy(false);
			foreach(RoomFightItem item in info.list)
			{
				Player o = playerMgr.AddPlayer(item.pid, item.sex, item.name, item.lv);
				if(o)
				{
					o.Equip = item.equip;
					o.CurEquip = item.equip;
				}
			}
			Game.SingleMode = false;
			Menu.OptType = Menu.OptUI.OptHallList;
			GameSupport.GrabChangeScene((int)LEVELS.GAME);
		}
	}
	
	// 获取系统类
	public static UIRoom GetRoomSystem()
	{
		// Looks up the room by the scene object name UIROOM and throws if it is absent; the result
		// is null if that object has no UIRoom component.
		GameObject obj = GameObject.Find("UIROOM");
		if(!obj)
		{
			throw new System.NullReferenceException();
		}
		
		return obj.GetComponent<UIRoom>();
	}
	
	public void ActiveUI(bool bFlag)
	{
		foreach(KeyValuePair<string, GameObject> pair in dHide)
		{
			pair.Value.SetActive(bFlag);
		}
	}
	
	// 退出按钮点击事件触发
	private void OnRoomReturn(GameObject goSend)
	{
		GameSupport.GetHttpSession().ExitRoom(PlayerManager.MainID, OnExitRoomResult);
	}
	
	private void OnExitRoomResult(string text)
	{
		// Both the exit button and a failed room poll (passing an empty string) arrive here. The
		// response text is not read, and the player list is released before the menu scene loads.
		Menu.OptType = Menu.OptUI.OptHallList;
		PlayerManager playerMgr = GameSupport.GetPlayerManager();
		if(!playerMgr)
		{
            throw new System.NullReferenceException();
		}
		
		playerMgr.Destroy(false);
		
		GameSupport.GrabChangeScene((int)LEVELS.MENU);
	}
	
	// 编辑按钮被触发
	private void OnRoomModify(GameObject goSend)
	{		
		// Toggles the UISONG panel: a click creates it when absent and destroys it when present.
		GameObject obj = GameObject.Find("UISONG");
		if(!obj)
		{
			obj = Object.Instantiate(Resources.Load("UISONG", typeof(GameObject))) as GameObject;
			if(obj)
			{
				obj.name = "UISONG";
						
				UISong item = obj.AddComponent<UISong>();
				if(!item)
				{
					throw new System.NullReferenceException();
				}
			}
			Resources.UnloadUnusedAssets();
		}
		else
		{
			GameObject.Destroy(obj);
		}
	}
	
	// 邀请好友按钮被触发
	private void OnRoomApply(GameObject goSend)
	{
		// The invite panel is created only if no UIROOMFRIEND object exists. UIRoomFriend destroys
		// itself on close, so the panel can be opened again.
		GameObject obj = GameObject.Find("UIROOMFRIEND");
		if(!obj)
		{
			obj = Object.Instantiate(Resources.Load("UIROOMFRIEND", typeof(GameObject))) as GameObject;
			if(obj)
			{	
				UIRoomFriend item = obj.AddComponent<UIRoomFriend>();
				if(!item)
				{
					throw new System.NullReferenceException();
				}
				obj.name = "UIROOMFRIEND";
			}
			Resources.UnloadUnusedAssets();
		}
	}
	
	// 试一试按钮点击
	private void OnRoomTry(GameObject goSend)
	{
		GameSupport.GetHttpSession().GetBag(PlayerManager.MainID, OnBagResult);	
	}
	
	// 主角色
	private void OnRoomStart(GameObject goSend)
	{
		if(MasterID == PlayerManager.MainID)
		{
			//Action
			GameSupport.GetHttpSession().OpenFight(PlayerManager.MainID, OnRoomStartResult);
		}
		else
		{
			// Ready
			Player mainPlayer = GameSupport.GetPlayerManager().GetMain();
			if(mainPlayer)
			{
			    // Sends cancelReady when isReady is true and ready otherwise. The new state shows
			    // only after the next room poll updates isReady.
			    GameSupport.GetHttpSession().RoomOper(mainPlayer.ID, (isReady == true)?(int)opt.cancelReady : (int)opt.ready, mainPlayer.Seat, OnRoomOperResult);
			}
		}
	}
	
	private void OnRoomStartResult(string text)
	{
		NetResult item = HttpProtocl.ConvertObject<NetResult>(text);
		if(item.ret == 0)
		{
			GameObject giStart = GameObject.Find(BTNSTART);
			if(giStart)
			{
				UIButton btnStart = giStart.GetComponent<UIButton>();
				if(btnStart)
				{
					// On success the start button is disabled, so the master cannot send OpenFight
					// again from it while this screen stays.
					btnStart.isEnabled = false;
				}
			}	
		}
	}
	
	private void OnRoomOperResult(string text)
	{
		NetResult item = HttpProtocl.ConvertObject<NetResult>(text);
		if(item.ret == 0)
		{
		}
	}
	
	private void OnBagResult(string text)
	{
		SCNetGetBag info = HttpProtocl.ConvertObject<SCNetGetBag>(text);
		if(info.ret == 0)
		{
			Player mainPlayer = GameSupport.GetPlayerManager().GetMain();
			if(!mainPlayer)
			{
				throw new System.NullReferenceException();
			}
			
			// The main player's EquipList is replaced with the bag contents before the try-on
			// panel opens.
			mainPlayer.EquipList.Clear();
			foreach(BagItem item in info.list)
			{
				mainPlayer.EquipList.Add(item);
			}
			
			GameObject obj = GameObject.Find("UITRY");
			if(!obj)
			{
				obj = Object.Instantiate(Resources.Load("UITRY", typeof(GameObject))) as GameObject;
				if(obj)
				{
					UITry item = obj.AddComponent<UITry>();
					if(!item)
					{
						throw new System.NullReferenceException();
					}
					
					obj.name = "UITRY";
					Resources.UnloadUnusedAssets();
				}
				// Room controls are hidden only when the try-on panel is newly created.
				ActiveUI(false);
			}
		}
	}
	
	private void OnModelClick(GameObject goSend)
	{		
		GameObject statusUI = GameObject.Find("UIROOMINFOR");
		// A click while any info popup is open only closes it, so clicks alternate between opening
		// and closing.
		if(statusUI)
		{
			GameObject.Destroy(statusUI);
			return;
		}
		
		Player player = NGUITools.FindInParents<Player>(goSend);
		if(player)
		{
			// The main player's own model opens no popup. For others the popup goes under the
			// clicked seat's PLAYERINFOR child. Master is passed as true when the clicked player
			// is not the room master, which enables BTNKICKOUT and BTNRISE.
			if(player.ID != PlayerManager.MainID)
			{
				Transform transform = dStand[player.Seat].Find(PLAYERINFOR);
				if(transform)
				{
					GameObject prefab = Resources.Load("UIROOMINFOR", typeof(GameObject)) as GameObject;
					if(!prefab)
					{
						throw new System.NullReferenceException();
					}
					GameObject obj = NGUITools.AddChild(transform.gameObject, prefab);
					if(obj)
					{
						UIRoomPopMenu item = obj.AddComponent<UIRoomPopMenu>();
						if(item)
						{	
							item.Master = (player.ID == MasterID) ? false : true;
							item.Nick = player.Nick;
							item.Seat = player.Seat;
						}
						obj.name = "UIROOMINFOR";
					}
					Resources.UnloadUnusedAssets();
				}
			}	
		}
	}
	
	
	private void OnGetChat()
	{
		// Pulls new messages for the room, hall and world channels on each call, every 5 seconds
		// from Start.
		ChatContents.cChat.SubChat((int)UIChatInput.Channel.Room);
		ChatContents.cChat.SubChat((int)UIChatInput.Channel.Hall);
		ChatContents.cChat.SubChat((int)UIChatInput.Channel.World);
	}
}
