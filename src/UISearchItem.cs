using UnityEngine;
using System;

/// <summary>
/// One player found by search, shake or nearby on the friend screen (prefab UIFriendFindItem).
/// Nodes are looked up among all descendants, the first of each name winning: NAME, LEV and SIGN
/// (UILabel, optional) and ADD, the button that asks this player to be a friend (required).
/// </summary>
public class UISearchItem : UIChildItem
{
	const string NAME = "NAME";
	const string LEV = "LEV";
	const string SIGN = "SIGN";
	const string ADD = "ADD";

	private static string[] aryName = { NAME, LEV, SIGN, ADD };

	void Awake()
	{
		FindNodes(aryName);

		if (!dValue.ContainsKey(ADD))
		{
			throw new NullReferenceException(ADD);
		}
		GameSupport.RegisterClickedEvent(dValue[ADD], OnAdd);
	}

	/// <summary>
	/// The request goes to Nick, the player's name on the server. The button hides at once, so a
	/// row asks only once.
	/// </summary>
	void OnAdd(GameObject goSend)
	{
		GameSupport.GetHttpSession().RequestFriend(PlayerManager.MainID, Nick, OnRequestResult);
		goSend.SetActive(false);
	}

	void OnRequestResult(string text)
	{
		NetResult result = HttpProtocl.ConvertObject<NetResult>(text);
		if (result.ret == 0)
		{
			MessageBox.ShowAlertBox(Internationalization.QueryLocalText(10018), null, null);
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
