/*
 * Runs the invite-friends panel. Awake hooks the close, friend and stage buttons, and Start adds
 * one UIROOMFRIENDITEM row under ROOMFRIENDLIST for each entry in the friend manager's list.
 * Closing destroys the whole panel object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRoomFriend : MonoBehaviour {
	
	private const string ROOMFRIENDLIST 	= "ROOMFRIENDLIST";
	private const string BTNCLOSE			= "BTNCLOSE";
	private const string BTNFRIEND			= "BTNFRIEND";
	private const string BTNSTAGE			= "BTNSTAGE";

	
	// Use this for initialization
	void Awake () 
	{
		GameSupport.RegisterClickedEvent(BTNCLOSE,OnClose);
		GameSupport.RegisterClickedEvent(BTNFRIEND,OnFriend);
		GameSupport.RegisterClickedEvent(BTNSTAGE,OnStage);
	}
	
	// Use this for initialization
	void Start () 
	{
		FriendManager friendManager =  GameSupport.GetFriendManager();
		if(!friendManager)
		{
			throw new System.NullReferenceException();
		}
		
		// If ROOMFRIENDLIST is not in the scene no rows are added, but a missing friend manager or
		// row prefab throws.
		GameObject obj = GameObject.Find(ROOMFRIENDLIST);
		if(obj)
		{
			GameObject roomFriendItem = Resources.Load("UIROOMFRIENDITEM", typeof(GameObject)) as GameObject;
			if(!roomFriendItem){
				throw new System.NullReferenceException();
			}
			
			foreach ( KeyValuePair<string, FriendItem> pair in friendManager.FriendList )
			{
				GameObject item = NGUITools.AddChild(obj,roomFriendItem);
				if(item)
				{
				}
							
			}
	
		}
	}
	// 关闭邀请好友按钮触发操作
	void OnClose(GameObject goClose){
		GameObject.Destroy(gameObject);	
	}
	void OnFriend(GameObject goFriend){
		
	}
	
	void OnStage(GameObject goStage){
		
	}
	
}
