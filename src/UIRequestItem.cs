using UnityEngine;
using System;

/// <summary>
/// One pending friend request on the friend screen (prefab UIFriendAcceptItem). Nodes are looked
/// up among all descendants: NAME, LEV and SIGN (UILabel, optional), ACCEPT and REFUSE (buttons,
/// required). Either button answers the request; once the server agrees the request leaves
/// FriendManager and the row goes away.
/// </summary>
public class UIRequestItem : UIChildItem
{
	const string NAME = "NAME";
	const string LEV = "LEV";
	const string SIGN = "SIGN";
	const string ACCEPT = "ACCEPT";
	const string REFUSE = "REFUSE";

	/// <summary>
	/// Values sent as CSAnswerRequest.ans.
	/// </summary>
	private const int ANSWER_REFUSE = 0;
	private const int ANSWER_ACCEPT = 1;

	private static string[] aryName = { NAME, LEV, SIGN, ACCEPT, REFUSE };

	private int nAnswer = ANSWER_REFUSE;

	void Awake()
	{
		FindNodes(aryName);

		if (!dValue.ContainsKey(ACCEPT))
		{
			throw new NullReferenceException(ACCEPT);
		}
		if (!dValue.ContainsKey(REFUSE))
		{
			throw new NullReferenceException(REFUSE);
		}
		GameSupport.RegisterClickedEvent(dValue[ACCEPT], OnAccept);
		GameSupport.RegisterClickedEvent(dValue[REFUSE], OnRefuse);
	}

	void OnAccept(GameObject goSend)
	{
		Answer(ANSWER_ACCEPT);
	}

	void OnRefuse(GameObject goSend)
	{
		Answer(ANSWER_REFUSE);
	}

	/// <summary>
	/// Both buttons are disabled until the reply, so one request is answered once.
	/// </summary>
	void Answer(int nAns)
	{
		nAnswer = nAns;
		SetButtons(false);
		GameSupport.GetHttpSession().AnswerRequest(PlayerManager.MainID, Nick, nAns, OnAnswerResult);
	}

	/// <summary>
	/// On ret 0 the request is dropped; an accepted one also adds the friends the reply lists and
	/// updates the friend count. Any other ret gives the buttons back.
	/// </summary>
	void OnAnswerResult(string text)
	{
		SCAnswerRequest result = HttpProtocl.ConvertObject<SCAnswerRequest>(text);
		if (result.ret != 0)
		{
			if (this)
			{
				SetButtons(true);
			}
			return;
		}

		FriendManager mgr = GameSupport.GetFriendManager();
		if (mgr)
		{
			mgr.DelRequest(Nick);
			if (nAnswer == ANSWER_ACCEPT)
			{
				foreach (FriendItem item in result.list)
				{
					mgr.AddFriend(item);
				}
			}
		}

		// The row is gone if the screen was left while the answer was on its way.
		if (this)
		{
			if (nAnswer == ANSWER_ACCEPT && mgr)
			{
				GameObject go = Friend.GetFriend().QueryUI("UIFRIEND");
				if (go)
				{
					UIFriend uifriend = go.GetComponent<UIFriend>();
					if (uifriend)
					{
						uifriend.SetFriendCount(mgr.FriendList.Count);
					}
				}
			}

			UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
			NGUITools.Destroy(gameObject);
			if (grid)
			{
				grid.Reposition();
			}
		}
	}

	void SetButtons(bool bEnabled)
	{
		foreach (string strName in new string[] { ACCEPT, REFUSE })
		{
			UIButton button = dValue[strName].GetComponent<UIButton>();
			if (button)
			{
				button.isEnabled = bEnabled;
			}
		}
	}

	public string Nick
	{
		get;
		set;
	}

	public string Name
	{
		set
		{
			SetText(NAME, value);
		}
	}

	public int Lev
	{
		set
		{
			SetText(LEV, value.ToString());
		}
	}

	public string Sign
	{
		set
		{
			SetText(SIGN, value);
		}
	}
}
