using UnityEngine;
using System;

/// <summary>
/// One friend with unread private messages, in the menu's chat bubble list (prefab UIHINTITEM).
/// Nodes are looked up among all descendants, both optional: NAME (UILabel, the friend) and NUM
/// (UILabel, how many messages). Clicking the row opens the private chat with that friend.
/// </summary>
public class UIChatTipsItem : UIChildItem
{
	const string NAME = "NAME";
	const string NUM = "NUM";
	const string GO_UICHAT = "UICHAT";

	private static string[] aryName = { NAME, NUM };

	private ChatTipItem tipItem = null;

	void Awake()
	{
		GameSupport.RegisterClickedEvent(gameObject, OnOpenChat);
	}

	public ChatTipItem item
	{
		set
		{
			// A row added under the folded (inactive) tip list gets its item before its Awake runs.
			tipItem = value;
			FindNodes(aryName);
			SetText(NAME, value.FriendName);
			SetText(NUM, value.ChatNum.ToString());
		}
	}

	/// <summary>
	/// Works as the friend row's icon does: an open chat window is closed instead, and a new one is
	/// named UICHAT so the next click finds it.
	/// </summary>
	void OnOpenChat(GameObject goSend)
	{
		if (tipItem == null)
		{
			return;
		}

		GameObject go = GameObject.Find(GO_UICHAT);
		if (go)
		{
			Destroy(go);
			return;
		}

		go = Instantiate(Resources.Load(GO_UICHAT, typeof(GameObject))) as GameObject;
		if (go)
		{
			UIChat chat = go.AddComponent<UIChat>();
			if (!chat)
			{
				throw new NullReferenceException();
			}

			chat.targetName = tipItem.FriendName;
			go.name = GO_UICHAT;

			// The tip list folds away behind the open window.
			if (UIServerMsg.serverMsg)
			{
				UIServerMsg.serverMsg.GetChatTips().SetActive(false);
			}

			Resources.UnloadUnusedAssets();
		}
	}
}
