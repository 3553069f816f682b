/*
 * A Unity MonoBehaviour that runs a friends screen with four tabs (friends, requests, shake,
 * nearby), a player search and a return button. A click sends an HTTP request, and the result
 * callback stores the reply in the FriendManager or in dShake or dFind. It then calls Invalidate,
 * which destroys the current rows and sets a flag. On the next Update, the callback registered in
 * dUpdate rebuilds the rows from a Resources prefab under goParent and records them in dChildReg.
 * Awake must find every named scene object first and throws if one is missing. From Start onward,
 * message status is polled on a timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 游戏中，好友列表制作逻辑。
// 注意：Location类的调用方式。
// 好友请求标记为0时，消除好友请求的红色标记。

public class UIFriend : MonoBehaviour 
{
	/// <summary>
	/// These are GameObject names looked up with GameObject.Find. The four tab names are also the
	/// keys of dTableBtn and the values that GetCurrentTablePage returns.
	/// </summary>
	private const string FRIENDLIST = "FRIENDLIST";
	private const string BT_FRIEND  = "BT_FRIEND";
	private const string BT_REQUEST = "BT_REQUEST";
	private const string BT_SHAKE   = "BT_SHAKE";
	private const string BT_NEAR    = "BT_NEAR";
	private const string BT_RETURN  = "BT_RETURN";
	private const string BT_SERACH  = "BT_SERACH";
	private const string BT_INPUT   = "BT_INPUT";
	private const string BT_STATE   = "BT_STATE";
	
	// 状态文本。
	private static string[] Text;
	
	/// <summary>
	/// Selects which rebuild callback Update runs, through dUpdate. Nearby results invalidate with
	/// NeedShake, so NeedNerby is used only when a caller passes it explicitly.
	/// </summary>
	public enum NeedType
	{
		NeedFriend = 0,
		NeedRequest,
		NeedShake,
		NeedNerby,
		NeedSerach,
	}
	
	// 子项注册。
	private Dictionary<string, GameObject> dChildReg = new Dictionary<string, GameObject>();
	
	// 按钮注册。
	private Dictionary<string, GameObject> dTableBtn = new Dictionary<string, GameObject>();
	
	// 更新回调。
	private delegate void UpdateCallback();
	
	// 是否需要更新界面。
	private NeedType nUpdateType;
	/// <summary>
	/// Together with nUpdateType, this defers a rebuild by one frame: Invalidate sets both, and
	/// Update runs the callback once and then clears the flag.
	/// </summary>
	private bool bNeedUpdate = false;
	
	// 提示项列表。
	private Dictionary<NeedType, UpdateCallback> dUpdate = 
		new Dictionary<NeedType, UpdateCallback>();
	
	// 附近的玩家。
	private List<ShakePlayerItem> dShake = new List<ShakePlayerItem>();
	
	// 搜索的玩家。
	private List<FindPlayerItem> dFind = new List<FindPlayerItem>();
	
	// 状态显示区。
	private GameObject goState;
	
	// 列表显示区域。
	private GameObject goParent;
	
	// 好友请求红点标记。
	private GameObject friendReqFlag;
	
	// 判断重力值是否改变。
	private Vector3 vStart;
	
	private void Awake() 
	{
		Text = new string[]{
			Internationalization.QueryLocalText(10019),
			Internationalization.QueryLocalText(10020),
			Internationalization.QueryLocalText(10021),
			Internationalization.QueryLocalText(10022),
			Internationalization.QueryLocalText(10023),
			Internationalization.QueryLocalText(10024),
			Internationalization.QueryLocalText(10025),
		};
		
		// Only these four buttons are tabs, so SelectTablePage and GetCurrentTablePage see no
		// others.
		string[] szBtnName = 
		{
			BT_FRIEND,
		    BT_REQUEST,
		    BT_SHAKE,
		    BT_NEAR,
		};
		
		foreach (string szName in szBtnName)
		{
			GameObject go = GameObject.Find(szName);
			if (!go)
			{
				throw new System.NullReferenceException(szName);
			}
			
			// Add throws on a duplicate key, so each name here must be distinct.
			dTableBtn.Add(szName, go);
		}
		
		goParent = GameObject.Find(FRIENDLIST);
		if (!goParent)
		{
			throw new System.NullReferenceException();
		}
		
		goState = GameObject.Find(BT_STATE);
		if (!goState)
		{
			throw new System.NullReferenceException();
		}
		
		// With bFlag false, the state area is only hidden and the text argument is ignored.
		SetSerachState(false, false, BT_STATE);
		
		dUpdate.Add(NeedType.NeedFriend, UpdateFriend);
		dUpdate.Add(NeedType.NeedRequest, UpdateRequest);
		dUpdate.Add(NeedType.NeedSerach, UpdateSerach);
		dUpdate.Add(NeedType.NeedShake, UpdateShake);
		dUpdate.Add(NeedType.NeedNerby, UpdateNerby);
		
		// The loop above has already proved that BT_REQUEST exists, so only its "Exclamatory"
		// child is checked.
		GameObject goReq = GameObject.Find(BT_REQUEST);
		Transform t = goReq.transform.Find("Exclamatory");
		if (!t)
		{
			throw new System.NullReferenceException();
		}
		
		friendReqFlag = t.gameObject;
		
		MessageFlag mf = GameSupport.GetRunScript<MessageFlag>();
		// For example, a count of 3 shows the red dot and 0 hides it.
		if (mf.FriendReqFlag != 0)
		{
			friendReqFlag.SetActive(true);
		}
		else
		{
			friendReqFlag.SetActive(false);
		}
	}
	
	private void Start() 
	{
		// This reading is the baseline for shake detection; the shown code never refreshes it.
		vStart = Input.acceleration;
		bAccelerationFnish = false;

		GameSupport.RegisterClickedEvent(BT_FRIEND, OnFriend);
		GameSupport.RegisterClickedEvent(BT_REQUEST, OnRequest);
		GameSupport.RegisterClickedEvent(BT_SHAKE, OnShake);
		GameSupport.RegisterClickedEvent(BT_NEAR, OnNearby);
		GameSupport.RegisterClickedEvent(BT_SERACH, OnSercah);
		GameSupport.RegisterClickedEvent(BT_RETURN, OnReturn);
		
		GameSupport.GetHttpSession().GetFriendList(PlayerManager.MainID,
			OnFriendListResult);
		
		// The method is named by string: the first poll runs after 5 seconds, then every 10.
		// Renaming RequestMsg would stop the polling without an error.
		InvokeRepeating("RequestMsg", 5.0f, 10.0f);
	}
	
	/// <summary>
	/// True while a shake's location lookup or server request is pending. It blocks both the
	/// accelerometer trigger and the on-screen button.
	/// </summary>
	private bool bAccelerationFnish = false;
	private void Update() 
	{
		if (!bAccelerationFnish)
		{
			if (GetCurrentTablePage() == BT_SHAKE)
			{
				// 监控摇一摇。
				Vector3 value = Input.acceleration;
				float nDistance = Vector3.Distance(vStart, value);
				
				// The distance is measured from the Start reading, in g. For example, from
				// (0,0,-1), a reading of (0,2,-1) gives exactly 2.0 and does not trigger, while
				// (0,2.5,-1) gives 2.5 and does.
				if (nDistance > 2.0f)
				{
					// The flag is set before the location request so that Update does not fire it
					// again every frame while the reply is pending. OnShakeFriendResult clears it,
					// and so do a failed call and a location reply with a nonzero state.
					bAccelerationFnish = true;
					try
					{
						// The reply target is given as a string, so this string must stay in step
						// with the method name OnShakeLocation.
						Location.getLocation(this.name, "OnShakeLocation");
					}
					catch (System.Exception err)
					{
						Debug.LogWarning(err.Message + ":" + err.StackTrace);
						// Clearing the flag lets the next frame try again.
						bAccelerationFnish = false;
					}
				}
			}
		}
		
		if (bNeedUpdate)
		{
			if (dUpdate.ContainsKey(nUpdateType))
			{
				dUpdate[nUpdateType]();
			}
			
			// The flag is cleared even when no callback is mapped for the type, so an unmapped
			// type is dropped.
			bNeedUpdate = false;
		}
	}
	
	/// <summary>
	/// On the shake tab, while no shake is pending, this draws a 100×100 button centred on screen
	/// that starts the same OnShakeLocation path. On an 800×480 screen, it sits at (350,190).
	/// </summary>
	private void OnGUI()
	{
		if (!bAccelerationFnish)
		{
			if (GetCurrentTablePage() == BT_SHAKE)
			{
				if (GUI.Button(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 50, 100, 100), "Wave"))
				{
					Location.getLocation(this.name, "OnShakeLocation");
				}
			}
		}
	}
	
	/// <summary>
	/// A tab is marked as current by disabling its button. A name that is not a tab, such as the
	/// search button, leaves all four enabled.
	/// </summary>
	private void SelectTablePage(string szName)
	{
		foreach (KeyValuePair<string, GameObject> pair in dTableBtn)
		{
			UIButton btn = pair.Value.GetComponent<UIButton>();
			if (btn)
			{
				btn.isEnabled = szName == pair.Key ? false : true;
			}
		}
	}
	
	/// <summary>
	/// Returns the first disabled tab, or string.Empty when none is disabled. Every registered tab
	/// is expected to carry a UIButton here.
	/// </summary>
	private string GetCurrentTablePage()
	{
		foreach (KeyValuePair<string, GameObject> pair in dTableBtn)
		{
			UIButton btn = pair.Value.GetComponent<UIButton>();
			if (!btn.isEnabled)
			{
				return pair.Key;
			}
		}
		
		return string.Empty;
	}
	
	// 搜索状态提示，该区域与列表显示区域覆盖。
	private void SetSerachState(bool bFlag, bool bPlay, string text)
	{
		// The state area overlaps the list area. When it is shown, the "SEEE" animation is played
		// or stopped and the "TEXT" label is set.
		goState.SetActive(bFlag);
		if (bFlag)
		{
			// 动画帧。
			Transform t1 = goState.transform.Find("SEEE");
			if (t1 && t1.animation)
			{
				if (bPlay)
				{
					t1.animation.Play();
				}
				else
				{
					t1.animation.Stop();
				}
			}
			
			// 文本内容。
			Transform t2 = goState.transform.Find("TEXT");
			if (t2)
			{
				UILabel lblContent = t2.gameObject.GetComponent<UILabel>();
				if (lblContent)
				{
					lblContent.text = text;
				}
			}
		}
	}
	
	// 好友列表。
	private void UpdateFriend()
	{
		// Failures are logged rather than raised, so a missing manager or prefab leaves the area
		// empty.
		try
		{
			// 获取好友列表。
			FriendManager refFend = 
				GameSupport.GetFriendManager();
			
			if (!refFend)
			{
				throw new System.NullReferenceException();
			}
			
			if (goParent)
			{
				goParent.SetActive(true);
				
				GameObject itemPrefab =
					Resources.Load("UIFriendItem", typeof(GameObject)) as GameObject;
				if (!itemPrefab)
				{
					throw new System.NullReferenceException();
				}
				
				foreach (KeyValuePair<string, FriendItem> pair in refFend.FriendList)
				{
					GameObject goChild = NGUITools.AddChild(goParent.gameObject, itemPrefab);
					if (goChild)
					{
						UIFriendItem cpt = goChild.AddComponent<UIFriendItem>();
						if (cpt)
						{
							cpt.Nick 			= pair.Value.name;
							// Both Nick and Name take the same name field.
							cpt.Name 			= pair.Value.name;
							cpt.Sign 			= pair.Value.idiograph;
							cpt.Lev  			= pair.Value.lv;
							cpt.CanGivePower 	= pair.Value.isgive;
						}
						
						// ClearFriend has emptied dChildReg beforehand, so only keys repeated
						// within this one list could collide.
						dChildReg.Add(pair.Key, goChild);
					}
				}
				
				// The grid is laid out before the scroll panel is reset, so the panel measures the
				// new rows.
				UIGrid grid = goParent.GetComponent<UIGrid>();
				if (grid)
				{
					grid.Reposition();
				}
				
				UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(goParent);
				if (panel)
				{
					panel.ResetPosition();
				}
			}
		}
		catch (System.Exception err)
		{
			Debug.LogException(err);
		}
		
		Debug.Log("UpdateFriend");
	}
	
	// 请求列表。
	private void UpdateRequest()
	{
		try
		{
			// 获取请求列表。
			FriendManager refFend = 
				GameSupport.GetFriendManager();
			
			if (!refFend)
			{
				throw new System.NullReferenceException();
			}
			
			if (goParent)
			{
				goParent.SetActive(true);
				
				GameObject itemPrefab =
					Resources.Load("UIFriendAcceptItem", typeof(GameObject)) as GameObject;
				if (!itemPrefab)
				{
					throw new System.NullReferenceException();
				}
				
				// Requests are added to the same registry as friends, and the ContainsKey check
				// stops a repeated key from throwing.
				foreach (KeyValuePair<string, FriendItem> pair in refFend.RequestList)
				{
					GameObject goChild = NGUITools.AddChild(goParent.gameObject, itemPrefab);
					if (goChild)
					{
						UIRequestItem cpt = goChild.AddComponent<UIRequestItem>();
						if (cpt)
						{
							cpt.Nick = pair.Value.name;
							cpt.Name = pair.Value.name;
							cpt.Sign = pair.Value.idiograph;
							cpt.Lev  = pair.Value.lv;
						}
						
						if (!dChildReg.ContainsKey(pair.Key))
						{
							dChildReg.Add(pair.Key, goChild);
						}
					}
				}
				
				UIGrid grid = goParent.GetComponent<UIGrid>();
				if (grid)
				{
					grid.Reposition();
				}
				
				UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(goParent);
				if (panel)
				{
					panel.ResetPosition();
				}
			}
		}
		catch (System.Exception err)
		{
			Debug.LogException(err);
		}
	}
	
	/// <summary>
	/// Builds one search-style row per entry in dShake, keyed by player name. Unlike the friend and
	/// request builders, its exceptions are not caught.
	/// </summary>
	private void UpdateShake()
	{
		if (goParent)
		{
			goParent.SetActive(true);
			
			GameObject itemPrefab = 
				Resources.Load("UIFriendFindItem", typeof(GameObject)) as GameObject;
			if (!itemPrefab)
			{
				throw new System.NullReferenceException();
			}
			
			foreach (ShakePlayerItem item in dShake)
			{
				GameObject goChild = NGUITools.AddChild(goParent, itemPrefab);
				if (goChild)
				{
					UISearchItem uisi = goChild.AddComponent<UISearchItem>();
					if (!uisi)
					{
						throw new System.NullReferenceException();
					}
					
					uisi.Nick = item.name;
					// Component.name sets the GameObject's name, so each row object is named after
					// its player.
					uisi.name = item.name;
					uisi.Name = item.name;
					uisi.Lev  = item.lv;
					uisi.Sign = item.idiograph;
					
					if (!dChildReg.ContainsKey(item.name))
					{
						dChildReg.Add(item.name, goChild);
					}
				}
			}
			
			UIGrid grid = goParent.GetComponent<UIGrid>();
			if (grid)
			{
				grid.Reposition();
			}
			
			UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(goParent);
			if (panel)
			{
				panel.ResetPosition();
			}
			
			// Releases loaded assets that no longer have references once the rows exist.
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Nearby uses the same dShake data and layout as shake.
	/// </summary>
	private void UpdateNerby()
	{
		UpdateShake();
	}
	
	/// <summary>
	/// The same as UpdateShake, but it reads dFind, which OnSerachPlayerResult fills.
	/// </summary>
	private void UpdateSerach()
	{
		if (goParent)
		{
			goParent.SetActive(true);
			
			GameObject itemPrefab = 
				Resources.Load("UIFriendFindItem", typeof(GameObject)) as GameObject;
			if (!itemPrefab)
			{
				throw new System.NullReferenceException();
			}
			
			foreach (FindPlayerItem item in dFind)
			{
				GameObject goChild = NGUITools.AddChild(goParent, itemPrefab);
				if (goChild)
				{
					UISearchItem uisi = goChild.AddComponent<UISearchItem>();
					if (!uisi)
					{
						throw new System.NullReferenceException();
					}
					
					uisi.Nick = item.name;
					uisi.name = item.name;
					uisi.Name = item.name;
					uisi.Lev  = item.lv;
					uisi.Sign = item.idiograph;
					
					if (!dChildReg.ContainsKey(item.name))
					{
						dChildReg.Add(item.name, goChild);
					}
				}
			}
			
			Resources.UnloadUnusedAssets();
			
			UIGrid grid = goParent.GetComponent<UIGrid>();
			if (grid)
			{
				grid.Reposition();
			}
			
			UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(goParent);
			if (panel)
			{
				panel.ResetPosition();
			}
		}
	}
	
	// 清除显示区域内容。
	private void ClearFriend()
	{
		// Destroys every registered row and hides the list area. Rows that were never registered
		// are left in place.
		foreach (KeyValuePair<string, GameObject> pair in dChildReg)
		{
			NGUITools.Destroy(pair.Value);
		}
		
		dChildReg.Clear();
		
		if (goParent)
		{
			goParent.SetActive(false);
		}
	}
	
	/// <summary>
	/// Rows are cleared at once, and the rebuild waits for Update. Two calls in one frame leave the
	/// last type.
	/// </summary>
	public void Invalidate(NeedType type)
	{
		nUpdateType = type;
		
		ClearFriend();
		
		bNeedUpdate = true;
	}
	
	public void SetFriendCount(int nCount)
	{
		GameObject go = GameObject.Find(BT_FRIEND);
		if (!go)
		{
			throw new System.NullReferenceException(BT_FRIEND);
		}
		
		Transform t = go.transform.Find("TEXT");
		if (t)
		{
			UILabel l = t.gameObject.GetComponent<UILabel>();
			if (l)
			{
				// For example, a count of 12 shows Text[0], a line break, then "12/50". The 50 is
				// fixed in the format string.
				l.text = string.Format("{0}\n{1}/50", Text[0], nCount);
			}
		}
	}

	// 图标按钮回调。
	private void OnFriend(GameObject goSend)
	{
		// Old rows are cleared while the request is in flight, and the tab is selected only when
		// the reply arrives.
		SetSerachState(false, false, goSend.name);
		
		GameSupport.GetHttpSession().GetFriendList(PlayerManager.MainID,
			OnFriendListResult);
		
		ClearFriend();
	}
	
	private void OnFriendListResult(string text)
	{
		SCNetGetFriendList list = HttpProtocl.ConvertObject<SCNetGetFriendList>(text);
		// A ret of 0 is taken as success. Any other value leaves the stored data as it was but
		// still selects the tab.
		if (list.ret == 0)
		{
			FriendManager refFm = GameSupport.GetFriendManager();
			if (!refFm)
			{
				throw new System.NullReferenceException();
			}
			
			// The rows are the list the server just sent.
			refFm.FriendList.Clear();
			// 加载到世界。
			foreach (FriendItem item in list.list)
			{
				refFm.AddFriend(item);
			}
			
			// The count shown is the length of the received list.
			SetFriendCount(list.list.Count);
			
			Invalidate(NeedType.NeedFriend);
		}
		
		SelectTablePage(BT_FRIEND);
	}
	
	private void OnRequest(GameObject goSend)
	{
		SetSerachState(false, false, goSend.name);
		
		GameSupport.GetHttpSession().GetFriendReqList(PlayerManager.MainID,
			OnRequestFriendListResult);
		
		ClearFriend();
	}
	
	/// <summary>
	/// New requests are added without clearing the old ones. An empty list skips Invalidate, so the
	/// area stays hidden. The red dot is hidden whatever ret is.
	/// </summary>
	private void OnRequestFriendListResult(string text)
	{
		SCNetReqList list = HttpProtocl.ConvertObject<SCNetReqList>(text);
		if (list.ret == 0)
		{
			FriendManager refFm = GameSupport.GetFriendManager();
			if (!refFm)
			{
				throw new System.NullReferenceException();
			}
			
			if (list.list.Count > 0)
			{
				// 加载到世界。
				foreach (FriendItem item in list.list)
				{
					refFm.AddRequest(item);
				}
				
				Invalidate(NeedType.NeedRequest);
			}
		}
		
		SelectTablePage(BT_REQUEST);
		
		// 隐藏好友请求红点标记。
		if (friendReqFlag.activeSelf)
		{
			friendReqFlag.SetActive(false);
		}
	}
	
	private void OnShake(GameObject goSend)
	{
		// Shows Text[4] with the animation stopped; detection then waits for a shake in Update.
		SetSerachState(true, false, Text[4]);
		
		SelectTablePage(goSend.name);
		
		ClearFriend();
	}
	
	private void OnNearby(GameObject goSend)
	{
		SetSerachState(true, true, Text[5]);
		
		SelectTablePage(goSend.name);
		
		ClearFriend();
		
		try
		{
			// Any error message is shown in the state area instead of the status text.
			Location.getLocation(this.name, "OnNearbyLocation");
		}
		catch (System.Exception err)
		{
			SetSerachState(true, true, err.Message);
		}
	}
	
	private void OnSercah(GameObject goSend)
	{
		// The search button is not a tab, so this enables all four tabs, and shake detection stops
		// until a tab is chosen.
		SelectTablePage(goSend.name);
		
		GameObject input = GameObject.Find(BT_INPUT);
		if (input)
		{
			UIInput cpt = input.GetComponent<UIInput>();
			if (!cpt)
			{
				throw new System.NullReferenceException();
			}
			
			// With empty input, nothing is sent and the current rows stay.
			if (cpt.text.Length > 0)
			{
				GameSupport.GetHttpSession().FindPlayer(
					PlayerManager.MainID, cpt.text, OnSerachPlayerResult);
				
				ClearFriend();
			}
		}
	}
	
	private void OnReturn(GameObject goSend)
	{
		// Leaves this screen for the menu scene.
		GameSupport.GrabChangeScene((int)LEVELS.MENU);
	}
	
	private void OnSerachPlayerResult(string text)
	{
		// dFind is replaced only on success, while the state area is hidden either way.
		SCFindPlayer list = HttpProtocl.ConvertObject<SCFindPlayer>(text);
		if (list.ret == 0)
		{
			dFind.Clear();
			
			// 加载到世界。
			foreach (FindPlayerItem item in list.list)
			{
				dFind.Add(item);
			}
			
			Invalidate(NeedType.NeedSerach);
		}
		
		SetSerachState(false, false, string.Empty);
	}
	
	// 震动结果。
	private void OnShakeLocation(string text)
	{
		// The reply is comma-separated: a state code, two numbers parsed with the invariant
		// culture, and a city at index 3. For example, "0,1.5,2.5,X" sends ShakeFriend with 1.5
		// and 2.5. The text must have at least four fields.
		string[] result = text.Split(',');
		if (result.Length > 0)
		{
			int nState = System.Convert.ToInt32(result[0]);
			if (nState == 0)
			{
				GameSupport.GetHttpSession().ShakeFriend(
					PlayerManager.MainID,
					System.Convert.ToDouble(result[1], System.Globalization.CultureInfo.InvariantCulture),
					System.Convert.ToDouble(result[2], System.Globalization.CultureInfo.InvariantCulture),
					OnShakeFriendResult);
				
				ClearFriend();
				
				SetSerachState(true, true, Text[5]);
			}
			else
			{
				// No location: no request follows, so the shake ends here.
				bAccelerationFnish = false;
			}
			
			PlayerManager ply = GameSupport.GetPlayerManager();
			// The city is stored whether or not the state was 0.
			ply.GetMain().City = result[3];
		}
	}
	
	// 震动后的请求结果。
	private void OnShakeFriendResult(string text)
	{
		// An empty but successful reply shows Text[6] instead of rows. The shake ends whatever the
		// outcome.
		SCNetShakeFriend list = HttpProtocl.ConvertObject<SCNetShakeFriend>(text);
		if (list.ret == 0)
		{
			if (list.list.Count > 0)
			{
				dShake.Clear();
				foreach (ShakePlayerItem item in list.list)
				{
					dShake.Add(item);
				}
				
				Invalidate(NeedType.NeedShake);
				
				SetSerachState(false, false, string.Empty);
			}
			else
			{
				SetSerachState(true, false, Text[6]);
			}
		}
		
		// 结束摇一摇。
		bAccelerationFnish = false;
	}
	
	/// <summary>
	/// Parses the same format as OnShakeLocation but sends SideFriend. A nonzero state leaves the
	/// state text that OnNearby set.
	/// </summary>
	private void OnNearbyLocation(string text)
	{
		string[] result = text.Split(',');
		if (result.Length > 0)
		{
			int nState = System.Convert.ToInt32(result[0]);
			if (nState == 0)
			{
				GameSupport.GetHttpSession().SideFriend(
					PlayerManager.MainID,
					System.Convert.ToDouble(result[1], System.Globalization.CultureInfo.InvariantCulture),
					System.Convert.ToDouble(result[2], System.Globalization.CultureInfo.InvariantCulture),
					OnSideFriendResult);
				
				ClearFriend();
				
				SetSerachState(true, true, Text[5]);
			}
			
			PlayerManager ply = GameSupport.GetPlayerManager();
			ply.GetMain().City = result[3];
		}		
	}

	private void OnSideFriendResult(string text)
	{
		SCNetShakeFriend list = HttpProtocl.ConvertObject<SCNetShakeFriend>(text);
		if (list.ret == 0)
		{	
			if (list.list.Count > 0)
			{
				dShake.Clear();
				foreach (ShakePlayerItem item in list.list)
				{
					dShake.Add(item);
				}
				
				// Nearby results share dShake and are rebuilt by UpdateShake.
				Invalidate(NeedType.NeedShake);
				
				SetSerachState(false, false, string.Empty);
			}
			else
			{
				SetSerachState(true, false, Text[6]);
			}
		}
	}
	
	// 10秒获取一次消息状态。
	private void RequestMsg()
	{
	    // Polling is skipped while an object named "UICHAT" exists.
	    if (GameObject.Find("UICHAT"))
	    {
	        return;
	    }

	    HttpSession http = GameSupport.GetHttpSession();
	    if (http == null)
	    {
	        return;
	    }

	    Player refPly = GameSupport.GetPlayerManager().GetMain();
	    if (refPly)
	    {
	        GameSupport.GetHttpSession().GetMessage(refPly.ID, OnReceiveMsg);
	    }

	}
	
	/// <summary>
	/// On success, the chat tips are replaced, the request and power counts are stored in
	/// MessageFlag, and "UpdateMessage" is posted. This screen's red dot is set only in Awake and
	/// hidden in OnRequestFriendListResult.
	/// </summary>
	private void OnReceiveMsg(string msg)
	{
		SCNetMessage chatMsg = HttpProtocl.ConvertObject<SCNetMessage>(msg);
		if (chatMsg.ret == 0)
		{
			MessageFlag mf = GameSupport.GetRunScript<MessageFlag>();
			
			mf.ChatFlag.Clear();
			foreach (ChatMsgNum m in chatMsg.chat)
			{
				mf.ChatFlag.Add(new ChatTipItem(m.name, m.num));
			}
			
			mf.FriendReqFlag = chatMsg.friend.appli;
			
			mf.PowerFlag = chatMsg.givepower;
			
			NotificationCenter.DefaultCenter().PostNotification(this, "UpdateMessage");
		}
		
		Debug.Log(msg);
	}
}
