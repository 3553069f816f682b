/*
 * Runs the room list for the room type in CurRoomType. It pages through rooms from the server,
 * finds one by ID or joins the first open one, and creates new rooms through a pop-up. Start first
 * asks the server to take the player out of any room, and only that reply starts the room list
 * refresh every 10 seconds; hall chat is polled every 5 seconds. The static uiHallList holds the
 * live instance and is cleared in OnDestroy, so a late reply can tell that the panel is gone. Each
 * list reply rebuilds dRoom, which maps room IDs to their rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIHallList : MonoBehaviour
{
    const string BTNROOMRETURN = "BTNROOMRETURN";
    const string BTNROOMCREATE = "BTNROOMCREATE";
    const string ANCHORLEFT = "ANCHORLEFT";
    const string ANCHORRIGHT = "ANCHORRIGHT";

    const string BTNPOPCREATE = "BTNPOPCREATE";
    const string BTNPOPCANCEL = "BTNPOPCANCEL";
    const string ROOMPOPNAME = "ROOMPOPNAME";
    const string ROOMPOPPSD = "ROOMPOPPSD";
    const string ROOMLIST = "ROOMLIST";
    const string ROOMPAGE = "ROOMPAGE";
    const string ROOMINPUT = "ROOMINPUT";
    const string BTNROOMGO = "BTNROOMGO";
    const string BTNROOMQUICK = "BTNROOMQUICK";
    /// <summary>
    /// This is the seat limit for quick join, so a room with 4 players counts as full.
    /// </summary>
    const int MAX_COUNT = 4; 
    /// <summary>
    /// Page 0 can occur after swiping back from page 1, and requests send it as page 1.
    /// </summary>
    int curPage = 1;
    int maxPage = 1;
    float nMouseY;
    public static int CurRoomType { get; set; }
    Dictionary<int, GameObject> dRoom = new Dictionary<int, GameObject>();
    void Awake()
    {
        uiHallList = this;
        
        GameSupport.RegisterClickedEvent(BTNROOMRETURN, OnListReturn);
        GameSupport.RegisterClickedEvent(BTNROOMCREATE, OnListCreate);
        GameSupport.RegisterClickedEvent(BTNROOMGO, OnListSearch);
        GameSupport.RegisterClickedEvent(BTNROOMQUICK, OnListQuick);
    }

	void Start () 
	{
		GameSupport.GetHttpSession().ExitRoom(PlayerManager.MainID, OnExitRoomResult);
		
		ChatContents.cChat.ResetTime((int)UIChatInput.Channel.Hall);
		// InvokeRepeating calls OnGetChat by name, so renaming that method stops the chat polling
		// without any error.
		this.InvokeRepeating("OnGetChat", 1.0f, 5.0f);
	}
    void OnDestroy()
    {
        uiHallList = null;
    }

    void OnListReturn(GameObject goSend)
    {
        Menu.GetMenuSystem().Show("UIGAMEHALL", true);
    }

    void OnListCreate(GameObject goSend)
    {
        GameObject anchor = GameObject.Find(ANCHORRIGHT);
        if (anchor)
        {
            GameObject prefab = Resources.Load("UIPOPROOM", typeof(GameObject)) as GameObject;
            if (!prefab)
                throw new System.NullReferenceException();
            GameObject go = NGUITools.AddChild(anchor, prefab);
            if (go)
            {
                go.name = "UIPOPROOM";
                go.transform.localPosition = Vector3.zero;
                // The pop-up buttons exist only once the prefab has been placed, so their handlers
                // are registered here and not in Awake.
                GameSupport.RegisterClickedEvent(BTNPOPCREATE, OnRoomCreate);
                GameSupport.RegisterClickedEvent(BTNPOPCANCEL, OnRoomCancel);
            }
            Resources.UnloadUnusedAssets();
        }
    }
    void OnListSearch(GameObject goSend)
    {
        GameObject inputObj = GameObject.Find(ROOMINPUT);
        if (inputObj)
        {
            UIInput input = inputObj.GetComponent<UIInput>();
            if (input.text.Length > 0)
            {
                // Text that is no room ID (non-digits, beyond the int range) finds no room. The
                // search covers only rooms on the current page, that is, the ones in dRoom.
                int nRoomID;
                if (!int.TryParse(input.text, out nRoomID))
                    return;
                foreach (var tmp in dRoom)
                {
                    UIRoomItem kItem = tmp.Value.GetComponent<UIRoomItem>();
                    if (kItem.RoomID == nRoomID)
                    {
                        kItem.OnRoomItem(goSend);
                        break;
                    }
                }
            }
        }
    }

    void OnListQuick(GameObject goSend)
    {
        // Joins the first row, in dictionary order, that has no password (Ispass 0 or less) and
        // fewer than four players. A room with 3 players is joined, and one with 4 is skipped.
        foreach (var tmp in dRoom)
        {
            UIRoomItem kItem = tmp.Value.GetComponent<UIRoomItem>();
            if (kItem.Ispass > 0)
                continue;

            if (kItem.Count < MAX_COUNT)
            {
                kItem.OnRoomItem(goSend);
                break;
            }
        }
    }
    string GetText(string szName)
    {
        GameObject goName = GameObject.Find(szName);
        if (!goName)
            throw new System.NullReferenceException();

        UILabel label = goName.GetComponent<UILabel>();
        if (label)
        {                    
            return label.text;
        }
        // A name object without a UILabel yields an empty string, which OnRoomCreate treats like a
        // blank field.
        return string.Empty;
    }
    void OnRoomCreate(GameObject goSend)
    {
        string roomname = GetText(ROOMPOPNAME);

        // A blank room name falls back to the player's nickname. If there is no main player, the
        // name stays empty.
        if (roomname.Length <= 0)
        {
            Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
            if (pkPlayer)
                roomname = pkPlayer.Nick;
        }

        string psd = GetText(ROOMPOPPSD);
		
        // A password is sent as the Base64 text of its MD5 hash, which is 24 characters for the
        // 16-byte hash. An empty password is sent as an empty string.
        if (psd.Length > 0)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] targBytes = System.Text.Encoding.UTF8.GetBytes(psd);
            byte[] DecBytes = MD5.ComputeHash(targBytes);
            psd = Convert.ToBase64String(DecBytes);
        }

        GameSupport.GetHttpSession().CreateRoom(PlayerManager.MainID, CurRoomType, roomname, psd, OnCreateRoomResult);
    }

    void OnRoomCancel(GameObject goSend)
    {
        GameObject kPopRoom = GameObject.Find("UIPOPROOM");
        if (kPopRoom)
        {
            NGUITools.Destroy(kPopRoom);
        }
    }

    void OnCreateRoomResult(string text)
    {
        SCCreateRoom res = HttpProtocl.ConvertObject<SCCreateRoom>(text);
        if (res.ret == 0)
        {
            GameObject kPopRoom = GameObject.Find("UIPOPROOM");
            if (kPopRoom)
            {
                NGUITools.Destroy(kPopRoom);
            }

            GameSupport.GrabChangeScene((int)LEVELS.ROOM);
        }
    }

    void OnExitRoomResult(string text)
    {
        // The reply can arrive after this panel was destroyed, and in that case the refresh is not
        // started.
        if (uiHallList == null)
            return;        
        // OnUptateRoomList is also called by name here, so renaming it stops the refresh.
        this.InvokeRepeating("OnUptateRoomList", 0.5f, 10.0f);
    }

    void OnUptateRoomList()
    {
        GameSupport.GetHttpSession().RoomList(CurRoomType, curPage == 0 ? 1 : curPage, OnRoomListResult);
    }

    public static UIHallList uiHallList;

    void OnRoomListResult(string text)
    {
        SCRoomList respone = HttpProtocl.ConvertObject<SCRoomList>(text);
        if (respone.ret == 0)
        {
            // The server's page numbers replace the local ones, so a page 0 set by a swipe becomes
            // the page the server returned.
            curPage = respone.curpage;
            maxPage = respone.maxpage;
            GameObject goPage = GameObject.Find(ROOMPAGE);
            if (goPage)
            {
                UILabel label = goPage.GetComponent<UILabel>();
                if (label)
                {
                    label.text = curPage.ToString() + "/" + maxPage.ToString();
                }
            }

            // Clearup empties dRoom first, so the ContainsKey check below only catches an ID
            // repeated within this one reply. The later entry then overwrites the same row's
            // fields.
            Clearup();
            GameObject goList = GameObject.Find(ROOMLIST);
            if (goList)
            {
                GameObject prefab = Resources.Load("UIROOMITEM", typeof(GameObject)) as GameObject;
                if (!prefab)
                    throw new System.NullReferenceException();
                foreach (var tmp in respone.list)
                {
                    if (!dRoom.ContainsKey(tmp.id))
                    {
                        GameObject go = NGUITools.AddChild(goList, prefab);
                        if (go)
                        {
                            // Press and release on a row drive paging in OnChildPressed.
                            GameSupport.RegisterPressedEvent(go, OnChildPressed);
                            dRoom.Add(tmp.id, go);
                        }
                    }

                    UIRoomItem item = dRoom[tmp.id].GetComponent<UIRoomItem>();
                    if (!item)
                    {
                        // The row gets a UIRoomItem here when the prefab has none.
                        item = dRoom[tmp.id].AddComponent<UIRoomItem>();
                    }

                    item.Name = tmp.name;
                    item.Number = tmp.id;
                    item.Count = tmp.playernum;
                    item.Ispass = tmp.ispass;
                    item.RoomID = tmp.id;
                    item.RoomType = CurRoomType;
                }
                UIGrid grid = goList.GetComponent<UIGrid>();
                if (grid)
                    grid.Reposition();
            }
        }
    }

    void OnChildPressed(GameObject goSend, bool bFlag)
    {
        if (bFlag)
        {
            nMouseY = Input.mousePosition.y;
        }
        else
        {
            // A release at the same height counts as a tap and loads nothing. Screen y grows
            // upward, so dragging up moves to the next page, stopping at maxPage, and dragging
            // down moves back. From page 1 a drag down goes to 0, which is requested as page 1.
            if (nMouseY != Input.mousePosition.y)
            {
                if (nMouseY < Input.mousePosition.y)
                {
                    if (curPage < maxPage)
                        curPage++;
                }
                else
                {
                    curPage--;
                    if (curPage <= 0)
                        curPage = 0;
                }

                GameSupport.GetHttpSession().RoomList(CurRoomType, curPage == 0 ? 1 : curPage, OnRoomListResult);
            }
        }
    }
    void Clearup()
    {
        GameObject goList = GameObject.Find(ROOMLIST);
        // Rows are destroyed and dRoom is cleared only when ROOMLIST is found.
        if (goList)
        {
            foreach (var tmp in dRoom)
            {
                NGUITools.Destroy(tmp.Value);
            }
            dRoom.Clear();
        }
    }

    void OnGetChat()
    {
        ChatContents.cChat.SubChat((int)UIChatInput.Channel.Hall);
    }
}
