using UnityEngine;
using System;

/// <summary>
/// One gift of stamina in the mailbox (prefab UIEmailItem). Nodes are looked up among all
/// descendants: NAME (UILabel, the giver) and TIME (UILabel, when it was given), both optional,
/// and ACCEPT, the button that takes this one gift (required).
/// </summary>
public class UIEmailItem : UIChildItem
{
	const string NAME = "NAME";
	const string TIME = "TIME";
	const string ACCEPT = "ACCEPT";

	private static string[] aryName = { NAME, TIME, ACCEPT };

	private SPower power = null;

	void Awake()
	{
		FindNodes(aryName);

		if (!dValue.ContainsKey(ACCEPT))
		{
			throw new NullReferenceException(ACCEPT);
		}
		GameSupport.RegisterClickedEvent(dValue[ACCEPT], OnAccept);
	}

	/// <summary>
	/// givetime is in seconds since 1970 (UTC) and is shown in local time, e.g. "2024-05-01 18:30".
	/// </summary>
	public SPower Spower
	{
		set
		{
			power = value;
			SetText(NAME, value.givename);
			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value.givetime);
			SetText(TIME, time.ToLocalTime().ToString("yyyy-MM-dd HH:mm"));
		}
	}

	/// <summary>
	/// The gift is named by its giver and time. The button hides at once so it is taken once.
	/// </summary>
	void OnAccept(GameObject goSend)
	{
		if (power == null)
		{
			return;
		}

		goSend.SetActive(false);
		GameSupport.GetHttpSession().AcceptPower(PlayerManager.MainID, power.givepid, power.givetime, OnAcceptResult);
	}

	/// <summary>
	/// On ret 0 the player's stamina becomes the reply's power, the menu's slots and the extra
	/// count follow (as for "accept all"), and the row goes away. Any other ret shows the button
	/// again.
	/// </summary>
	void OnAcceptResult(string text)
	{
		SCNetAcceptPower result = HttpProtocl.ConvertObject<SCNetAcceptPower>(text);
		if (result.ret != 0)
		{
			if (this)
			{
				dValue[ACCEPT].SetActive(true);
			}
			return;
		}

		Player player = GameSupport.GetPlayerManager().GetMain();
		if (player)
		{
			player.Power = result.power;

			GameObject goMenu = GameObject.Find(Menu.GO_MENU);
			if (goMenu)
			{
				Menu.GetMenuSystem().SetPower(player.Power);
			}

			if (UIPowerLabel.powerLabel)
			{
				// Only stamina above the six slots counts as extra.
				UIPowerLabel.powerLabel.ExtroPower = Mathf.Max(player.Power - 6, 0);
			}
		}

		if (this)
		{
			UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
			NGUITools.Destroy(gameObject);
			if (grid)
			{
				grid.Reposition();
			}
		}
	}
}
