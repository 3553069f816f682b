/*
 * Tests the menu scene and its panels against the shared server: the character and stamina
 * display, the daily sign-in and the poll's marks, mail gifts, purchases, VIP, profile and
 * settings. Tests reach into the server's State directly to set up what other players or passing
 * time would have done. FriendGives plays another player who befriends the main player and sends
 * stamina, SignedIn brings a character to the menu with the sign-in popup closed, and Me returns
 * the server's record of the main player. FrozenClock swaps the server's clock for a settable one
 * and restores it on Dispose. Tests that use it open it before the Play, so the game starts on the
 * frozen clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 5: the menu scene and its panels, driven by the player's commands.</summary>
public class MenuTests
{
	/// <summary>A new player who becomes the main player's friend and gives them stamina.</summary>
	static string FriendGives()
	{
		string name = Play.NewName("o");
		long pid = Play.OtherPlayer(name);
		string me = GameSupport.GetPlayerManager().GetMain().Nick;
		// Three posts, each required to return ret 0: the new player asks the main player by nick,
		// the main player accepts by name with ans 1, and the new player then sends stamina, which
		// later shows as a row in the main player's mail.
		Assert.Equal(0, (int)Play.Post("reqfriend", new { pid = pid, tgname = me })["ret"]);
		Assert.Equal(0, (int)Play.Post("ansfriend", new { pid = PlayerManager.MainID, tgname = name, ans = 1 })["ret"]);
		Assert.Equal(0, (int)Play.Post("givepower", new { pid = pid, tgname = me })["ret"]);
		return name;
	}

	/// <summary>A player in the menu, the sign-in popup closed: a new character, or a second start from data.</summary>
	static Play SignedIn(string data = null)
	{
		// A second start reuses an earlier data folder. Either way the one-second wait lets the
		// sign-in popup open before it is closed.
		Play p = data == null ? Play.InMenu() : Play.Again(data);
		p.Wait(1);
		// The click is conditional because the popup is not always open at this point.
		if (p.Find("BTNPRIZE")) p.Do("click BTNPRIZE");
		return p;
	}

	/// <summary>The shared server's state, to set up what other players or time would have done.</summary>
	static State Server
	{
		get { return Play.Server.state; }
	}

	static PlayerRec Me()
	{
		return Server.ByPid(PlayerManager.MainID);
	}

	/// <summary>The text of the label NAME in each row of the list, in order.</summary>
	static List<string> Rows(string list, string name)
	{
		List<string> rows = new List<string>();
		// GameObject.Find looks the list up by name; each child is one row, and First fails the
		// test if a row holds no label with that name.
		foreach (Transform row in GameObject.Find(list).transform)
			rows.Add(row.GetComponentsInChildren<UILabel>().First(l => l.name == name).text);
		return rows;
	}

	/// <summary>Stops the server's clock for a test; Now moves it on.</summary>
	sealed class FrozenClock : IDisposable
	{
		/// <summary>
		/// The real clock is captured when the field is set, before the constructor replaces
		/// State.Clock, so Dispose puts it back however far Now has moved.
		/// </summary>
		readonly Func<long> wall = State.Clock;
		public long Now;

		public FrozenClock()
		{
			Now = wall();
			// State.Clock is static, so every server call reads Now until Dispose restores the
			// clock.
			State.Clock = () => Now;
		}

		public void Dispose()
		{
			State.Clock = wall;
		}
	}

	[Fact]
	public void MenuShowsCharacterAndStaminaRefills()
	{
		using (FrozenClock t = new FrozenClock())
		{
			string data;
			using (Play p = SignedIn())
			{
				Player main = GameSupport.GetPlayerManager().GetMain();
				Assert.Equal("Lv1 " + main.Nick, p.Label("PLAYERNAME"));
				Assert.Equal(Internationalization.QueryLocalText(10050), p.Label("PLAYERTITLE"));
				Assert.Equal(Me().money.ToString(), p.Label("MONEY"));
				Assert.Equal(Me().gold.ToString(), p.Label("GOLD"));
				Assert.False(p.Find("PLAYERVIP").GetComponent<UISprite>().enabled);
				Assert.Equal("xxxxxx", p.Slots());
				Assert.Equal("MAX", p.Label("POWERTIME"));
				data = p.DataPath;
				// Four points left, the next one due in 10 s; an item in the bag; no outfit worn.
				Me().power = 4;
				// Taking State.PowerMinutes * 60 seconds off Now and adding 10 dates the last
				// refill so the next point falls due 10 s after Now.
				Me().powerTime = t.Now - State.PowerMinutes * 60 + 10;
				Me().bag.Add(new BagEntry { itemid = 2101 });
				Me().equip = "";
			}
			// The server-side edits are only seen because the game starts again: four full slots,
			// the bag item in EquipList and a countdown under ten seconds.
			using (Play p = SignedIn(data))
			{
				Player main = GameSupport.GetPlayerManager().GetMain();
				Assert.Equal("Lv1 " + main.Nick, p.Label("PLAYERNAME"));
				Assert.True(p.Find("Player" + main.ID + "/0(Clone)"), "the character is not shown");
				Assert.Contains(GameSupport.GetPlayerManager().GetMain().EquipList, b => b.itemid == 2101);
				Assert.Equal("xxxx--", p.Slots());
				Assert.Matches("^00:0[0-9]$", p.Label("POWERTIME"));
				// At the end of the countdown the character is synced again.
				Me().money = 1234;
				t.Now += 10;
				p.Wait(10);
				Assert.Equal("xxxxx-", p.Slots());
				Assert.Matches("^09:5[0-9]$", p.Label("POWERTIME"));
				Assert.Equal(5, GameSupport.GetPlayerManager().GetMain().Power);
				Assert.Equal("1234", p.Label("MONEY"));
			}
		}
	}

	[Fact]
	public void PollMarksMailAndRequestsAndSignsInOnceADay()
	{
		// The clock is frozen before the game starts, so the day of the first sign-in is fixed and
		// adding 86400 s to Now lands on the next day.
		using (FrozenClock t = new FrozenClock())
		using (Play p = Play.InMenu())
		{
			// The first poll: the day's sign-in, day 1 checked, its reward on the labels.
			Assert.True(p.Find("UISIGN(Clone)"), "sign-in did not open");
			Assert.True(p.Find("DAY1/CHECKED"));
			Assert.False(p.Find("DAY2/CHECKED"));
			int money = Me().money;
			// The sign-in reward has already moved money away from the server's starting amount,
			// and the label must show the new value.
			Assert.NotEqual(GameServer.StartMoney, money);
			Assert.Equal(money.ToString(), p.Label("MONEY"));
			p.Do("click BTNPRIZE");
			Assert.False(p.Find("UISIGN(Clone)"));
			Assert.False(p.Find("LOOKEMAIL/Exclamation"));
			Assert.False(p.Find("FRIEND/Exclamation"));
			// A gift, a friend request and a chat from other players all reach the server between
			// polls, and the 10 s wait lets the next poll set both marks.
			FriendGives();
			string other = Play.NewName("o");
			long pid = Play.OtherPlayer(other);
			Play.Post("reqfriend", new { pid = pid, tgname = Me().name });
			Play.Post("chat", new { pid = pid, tgname = Me().name, msgtype = 0, msg = "hi", channel = 0 });
			p.Wait(10);
			Assert.True(p.Find("LOOKEMAIL/Exclamation"), "no mail mark");
			Assert.True(p.Find("FRIEND/Exclamation"), "no friend request mark");
			// Unread chats: the bubble, unfolded by a click, names the sender and the count.
			p.Do("click CHATBUBBLE");
			Assert.Equal(new List<string> { other }, Rows("CHATHINTLIST", "NAME"));
			Assert.Equal(new List<string> { "1" }, Rows("CHATHINTLIST", "NUM"));
			// Later polls the same day give nothing.
			Assert.False(p.Find("UISIGN(Clone)"));
			Assert.Equal(money, Me().money);
			// The next day is day 2 of the streak.
			t.Now += 86400;
			p.Wait(10);
			Assert.True(p.Find("DAY2/CHECKED"));
			Assert.False(p.Find("DAY3/CHECKED"));
			Assert.NotEqual(money, Me().money);
			Assert.Equal(Me().money.ToString(), p.Label("MONEY"));
		}
	}

	[Fact]
	public void MailAcceptOneGiftThenAll()
	{
		using (Play p = SignedIn())
		{
			// Two gifts from two friends, expected in the mail in the order they were given.
			string a = FriendGives(), b = FriendGives();
			p.Do("click LOOKEMAIL");
			p.Wait(1);
			Assert.Equal(new List<string> { a, b }, Rows("EMAIL_LIST", "NAME"));
			p.Do("click ACCEPT#1");
			p.Wait(1);
			// Power starts at 6, six full slots, so one accepted gift makes 7, shown as +1 in
			// place of the countdown; accepting the rest adds b's gift for 8.
			Assert.Equal(7, GameSupport.GetPlayerManager().GetMain().Power);
			Assert.Equal("+1", p.Label("POWERTIME"));
			Assert.Equal(new List<string> { b }, Rows("EMAIL_LIST", "NAME"));
			p.Do("click EMAIL_ACCEPT");
			p.Wait(1);
			Assert.Equal("+2", p.Label("POWERTIME"));
			Assert.Empty(Rows("EMAIL_LIST", "NAME"));
			Assert.Equal(8, Me().power);
			// The server's gift list must end empty once both gifts are accepted.
			Assert.Empty(Me().gifts);
			p.Do("click EMAIL_CLOSE");
			Assert.False(p.Find("UIEMAIL"));
		}
	}

	[Fact]
	public void BuyStaminaAndGoldAfterConfirm()
	{
		using (Play p = SignedIn())
		{
			int gold = Me().gold, money = Me().money;
			p.Do("click BUYPWOER");
			p.Do("click POWER_THREE");
			Assert.Equal(Internationalization.QueryLocalText(10014), p.Pending());
			// Answering no leaves gold as it was; POWER_ONE with yes costs 5 gold and takes power
			// from 6 to 7.
			p.Do("no");
			p.Wait(1);
			Assert.Equal(gold, Me().gold);
			p.Do("click POWER_ONE");
			p.Do("yes");
			p.Wait(1);
			Assert.Equal(7, Me().power);
			Assert.Equal(gold - 5, Me().gold);
			Assert.Equal("+1", p.Label("POWERTIME"));
			p.Do("click POWER_CLOSE");
			Assert.False(p.Find("UIPOWER"));

			// gold still holds the amount from before the stamina purchase, so the expected gold +
			// 5 is that purchase's −5 plus 10 gold from GOLD_ONE, which costs 1000 money.
			p.Do("click BUYGOLD");
			p.Do("click GOLD_ONE");
			Assert.Equal(Internationalization.QueryLocalText(10007), p.Pending());
			p.Do("yes");
			p.Wait(1);
			Assert.Equal((gold + 5).ToString(), p.Label("GOLD"));
			Assert.Equal((money - 1000).ToString(), p.Label("MONEY"));
			Assert.Equal(money - 1000, Me().money);
		}
	}

	[Fact]
	public void TooLittleMoneyOrGoldIsRefusedAndNothingChanges()
	{
		using (Play p = SignedIn())
		{
			// 4 gold is one short of the 5 that a stamina point costs, so that purchase is refused
			// with NoGold. GOLD_FIVE is refused with NoMoney, and afterwards power, gold, money
			// and the countdown label are all unchanged.
			Me().gold = 4;
			int money = Me().money;
			p.Do("click BUYPWOER");
			p.Do("click POWER_ONE");
			p.Do("yes");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(Ret.NoGold), p.Pending());
			p.Do("yes");
			p.Do("click POWER_CLOSE");
			p.Do("click BUYGOLD");
			p.Do("click GOLD_FIVE");
			p.Do("yes");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(Ret.NoMoney), p.Pending());
			p.Do("yes");
			Assert.Equal(6, Me().power);
			Assert.Equal(4, Me().gold);
			Assert.Equal(money, Me().money);
			Assert.Equal(money.ToString(), p.Label("MONEY"));
			Assert.Equal("MAX", p.Label("POWERTIME"));
		}
	}

	[Fact]
	public void VipBuyThenUpgrade()
	{
		using (new FrozenClock())
		using (Play p = SignedIn())
		{
			// Buying costs 249 gold and the upgrade then 155 (the test's 31 × 5), so from 1000
			// gold the balance falls to 751 and then to 596.
			Me().gold = 1000;
			p.Do("click VIP");
			p.Wait(1);
			// VIPPT is disabled both before the purchase and after the upgrade.
			Assert.Equal("VIPPT is disabled", p.Do("click VIPPT"));
			Assert.Equal(string.Format(Internationalization.QueryLocalText(10035), 30, 249), p.Label("VIPTARIFF"));
			Assert.Equal("UIVIP_BtnBuy", p.Find("VIPBTNBG").GetComponent<UISprite>().spriteName);
			Assert.True(p.Find("VIPTABLE/VIPLABEL(Clone)"), "no VIP benefits listed");
			p.Do("click VIPBUTTON");
			p.Wait(1);
			Assert.Equal(1000 - 249, Me().gold);
			Assert.Equal("UIVIP_VIP", p.Find("PLAYERVIP").GetComponent<UISprite>().spriteName);
			Assert.Equal("UIVIP_BtnContinue", p.Find("VIPBTNBG").GetComponent<UISprite>().spriteName);

			p.Do("click VIPDM");
			Assert.Equal(string.Format(Internationalization.QueryLocalText(10037), 30, 31 * 5), p.Label("VIPTARIFF"));
			Assert.Equal("UIVIP_BtnUpgrade", p.Find("VIPBTNBG").GetComponent<UISprite>().spriteName);
			p.Do("click VIPBUTTON");
			p.Wait(1);
			Assert.Equal(2, State.VipOf(Me()));
			Assert.Equal(1000 - 249 - 155, Me().gold);
			Assert.Equal("UIVIP_GoldVIP", p.Find("PLAYERVIP").GetComponent<UISprite>().spriteName);
			Assert.Equal("VIPPT is disabled", p.Do("click VIPPT"));
			p.Do("click VIPCLOSE");
			p.Wait(1);
			Assert.False(p.Find("VIPTABLE"));
		}
	}

	[Fact]
	public void VipWithTooLittleGoldIsRefused()
	{
		using (Play p = SignedIn())
		{
			// The refusal relies on a new character's gold being below the VIPDM price. Afterwards
			// the VIP level stays 0, gold is unchanged, and the button still offers to buy.
			int gold = Me().gold;
			p.Do("click VIP");
			p.Do("click VIPDM");
			p.Do("click VIPBUTTON");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(Ret.NoGold), p.Pending());
			p.Do("yes");
			Assert.Equal(0, State.VipOf(Me()));
			Assert.Equal(gold, Me().gold);
			Assert.Equal("UIVIP_BtnBuy", p.Find("VIPBTNBG").GetComponent<UISprite>().spriteName);
		}
	}

	[Fact]
	public void ProfileEditsSignatureAndAvatar()
	{
		using (Play p = SignedIn())
		{
			p.Do("click SELFINFO");
			p.Wait(1);
			Assert.Equal(Me().name, p.Label("INFONICK"));
			Assert.Equal("face01", p.Find("CURFACE").GetComponent<UISprite>().spriteName);
			Assert.False(p.Find("IMAGEDIA"));
			// Each edit is checked on the server record first, and then by reopening the panel,
			// which must read both back.
			p.Do("type INFOLABMSG dancing all night");
			p.Do("click BTNMODIFY");
			p.Wait(1);
			Assert.Equal("dancing all night", Me().idiograph);
			p.Do("click BTNMODIMAGE");
			// Picking face03 and confirming with EDITOK closes the avatar dialog and stores face03
			// as head.
			p.Do("click face03");
			p.Wait(1);
			p.Do("click EDITOK");
			Assert.False(p.Find("IMAGEDIA"));
			Assert.Equal("face03", Me().head);
			p.Do("click BTNCLOSE");
			p.Wait(1);
			p.Do("click SELFINFO");
			p.Wait(1);
			Assert.Equal("face03", p.Find("CURFACE").GetComponent<UISprite>().spriteName);
			Assert.Equal("dancing all night", p.Label("INFOLABMSG"));
		}
	}

	[Fact]
	public void SettingsPersistAndSoundMutesMenu()
	{
		string data;
		using (Play p = SignedIn())
		{
			p.Do("click SETTING");
			Assert.True(p.Find("TOOL_SOUNDOPEN").GetComponent<UICheckbox>().isChecked);
			Assert.False(p.Find("Menu").GetComponent<AudioSource>().mute);
			// Turning off sound and music mutes the menu's AudioSource. The second start from the
			// same data folder must be muted from the outset, with both boxes unchecked and
			// TOOL_ADVANCED still checked.
			p.Do("check TOOL_SOUNDOPEN off");
			p.Do("check TOOL_MUSICOPEN off");
			p.Wait(1);
			Assert.True(p.Find("Menu").GetComponent<AudioSource>().mute);
			p.Do("click TOOL_RETURN");
			Assert.False(p.Find("UITOOL"));
			data = p.DataPath;
		}
		using (Play p = SignedIn(data))
		{
			Assert.True(p.Find("Menu").GetComponent<AudioSource>().mute);
			p.Do("click SETTING");
			Assert.False(p.Find("TOOL_SOUNDOPEN").GetComponent<UICheckbox>().isChecked);
			Assert.False(p.Find("TOOL_MUSICOPEN").GetComponent<UICheckbox>().isChecked);
			Assert.True(p.Find("TOOL_ADVANCED").GetComponent<UICheckbox>().isChecked);
			p.Do("check TOOL_SOUNDOPEN on");
			p.Wait(1);
			Assert.False(p.Find("Menu").GetComponent<AudioSource>().mute);
		}
	}

	[Fact]
	public void DiamondOpensTheShopPage()
	{
		using (Play p = SignedIn())
		{
			// The diamond button opens a page instead of a panel, and the page text read through
			// Pending must contain napthe.
			p.Do("click BUYDIAMOND");
			Assert.Contains("napthe", p.Pending());
		}
	}
}
