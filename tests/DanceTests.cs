using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: pick a song, single and quick battles, the dance, the results, the tutorial.</summary>
public class DanceTests
{
	/// <summary>The grades of every "point" request in the log, in order.</summary>
	static string Grades(string log)
	{
		string grades = "";
		foreach (Match m in Regex.Matches(log, "/point json:.*"))
			foreach (Match g in Regex.Matches(m.Value, "\"ret\":(\\d)"))
				grades += g.Groups[1].Value;
		return grades;
	}

	[Fact]
	public void PickSongByDifficultyShowsItsBestResult()
	{
		using (Play p = Play.InMenu())
		{
			long pid = PlayerManager.MainID;
			// An earlier dance of Morning Light (normal): three hits, 2600 points.
			Play.Post("singlebattle", "{\"pid\":" + pid + ",\"musicid\":102}");
			Play.Post("point", "{\"pid\":" + pid + ",\"plist\":[{\"p\":0,\"ret\":4},{\"p\":1,\"ret\":4},{\"p\":2,\"ret\":3}]}");
			Play.Post("battlereport", "{\"pid\":" + pid + "}");
			// A song table whose hard list is shorter: Summer Rain has no hard chart.
			GameSupport.GetMusicManager().MusicList.Remove(303);

			p.Do("click SELECT");
			p.Wait(1);
			p.Do("click MUSIC_HARD");
			p.Wait(0.1f);
			Assert.Equal(2, p.Count("UIMusicItem(Clone)"));
			p.Do("click MUSIC_NORMAL");
			p.Wait(0.1f);
			Assert.Equal(3, p.Count("UIMusicItem(Clone)"));
			Assert.Equal("MUSIC_NORMAL is disabled", p.Do("click MUSIC_NORMAL"));
			Assert.Equal("Morning Light", p.Label("MUSICLIST/NAME"));
			p.Do("click MUSICLIST/UIMusicItem(Clone)");
			p.Wait(1);
			Assert.Equal("Morning Light", p.Label("START_MUSICNAME"));
			Assert.Equal("2600", p.Label("START_MAXSCORE"));
			Assert.Equal("3", p.Label("START_BATTR"));
			Assert.Equal("UI_MusicInfo05", p.Find("START_DIFF").GetComponent<UISprite>().spriteName);
			Assert.Equal(102, PlayerPrefsManager.MusicID);
		}
	}

	[Fact]
	public void SingleBattleGradesTimedPressesCountsMissesAndPays()
	{
		using (Play p = Play.InMenu())
		{
			Player main = GameSupport.GetPlayerManager().GetMain();
			int money = main.Money, exp = main.CurExp;
			p.Do("click SELECT");
			p.Wait(1);
			p.Do("click MUSICLIST/UIMusicItem(Clone)");    // Morning Light, easy (morning_easy.xml)
			p.Wait(1);
			// A phone set to German (decimal comma): the chart's step at 5.5 s still comes at 5.5 s.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			string log = Play.Log(() =>
			{
				p.Do("click START_GAME");
				// Steps 0-4 go by unpressed. Step 5: a tap ring on the left, pressed as it closes.
				p.WaitFor("17/TouchInterval(Clone)", 40);
				p.Wait(1.45f);
				p.Do("press TouchDanceStepLeft/17/TouchInterval(Clone)");
				Assert.False(p.Find("17/TouchInterval(Clone)"), "a tapped ring goes");
				// Step 6: a hold, held until it fills (1 s).
				p.WaitFor("2/TouchDuration(Clone)");
				p.Wait(1.45f);
				p.Do("press TouchDanceStepRigth/2/TouchDuration(Clone)");
				p.Wait(1.2f);
				// The tap and the hold's two reports: three hits in a row.
				Assert.Equal("3", p.Label("COMBOCOUNT"));
				// Step 7 goes by. Step 8: numbers 1, 2 in order, then Yes; a wrong first number starts over.
				p.WaitFor("5/1");
				p.Do("press TouchDanceStepRigth/7/2");
				p.Do("press TouchDanceStepRigth/5/1");
				Assert.Equal("TouchDanceStepRigth/5/1 is disabled", p.Do("press TouchDanceStepRigth/5/1"));
				p.Do("press TouchDanceStepRigth/7/2");
				p.Wait(1.38f);
				p.Do("press TouchDanceStepRigth/20/TouchYes(Clone)");
				// Step 9: a hold let go early is dropped: no grade, no miss.
				p.WaitFor("14/TouchDuration(Clone)");
				p.Wait(1.45f);
				p.Do("press TouchDanceStepLeft/14/TouchDuration(Clone)");
				p.Wait(0.2f);
				p.Do("release TouchDanceStepLeft/14/TouchDuration(Clone)");
				p.WaitFor("UIEnd(Clone)", 15);
				p.Wait(2.5f);
			});
			CultureInfo.CurrentCulture = culture;
			// Five misses, then every result in order, none dropped: tap, hold twice, miss, Yes; the
			// step at 30 s goes by.
			Assert.Equal("11111" + "44414" + "1", Grades(log));
			Assert.Equal("4000", p.Label("UIResultSelf(Clone)/SCORE"));
			Assert.Equal("Morning Light", p.Label("HEAD/NAME"));
			Assert.Equal(money + 40, main.Money);
			Assert.Equal(exp + 20, main.CurExp);
			Assert.Equal("20", p.Label("HEAD/EXP"));
			p.Do("click BTNRETURN");
			p.Wait(3);
			Assert.True(p.Find("UIMUSIC"), "back at the song list");
			// The dance took a stamina point; the countdown to the next one runs.
			Assert.Equal("xxxxx-", p.Slots());
			Assert.Matches("^09:5[0-9]$", p.Label("POWERTIME"));
			// With no point left the server refuses the next dance.
			Play.Server.state.ByPid(PlayerManager.MainID).power = 0;
			p.Do("click MUSICLIST/UIMusicItem(Clone)");
			p.Wait(1);
			p.Do("click START_GAME");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(9), p.Pending());
			p.Do("yes");
			Assert.True(p.Find("START_GAME"), "the dance does not start");
		}
	}

	[Fact]
	public void QuickBattleAgainstAWaitingPlayerThenLikeAndBefriendHim()
	{
		string rival = Play.NewName("Rival");
		using (Play p = Play.InMenu())
		{
			long other = Play.OtherPlayer(rival);
			int account = Play.Server.state.ByPid(other).accountid;
			// He wears no outfit, and is level 10.
			Play.Server.state.ByPid(other).equip = "";
			Play.Server.state.ByPid(other).lv = 10;
			Assert.Equal(19, (int)Play.Post("quickbattle", "{\"pid\":" + other + "}")["ret"]);
			string me = GameSupport.GetPlayerManager().GetMain().Nick;
			p.Do("click BATTLE");
			p.Do("click BTNWAVE");
			p.Wait(5);
			Assert.False(Game.SingleMode);
			Assert.Equal(2, GameSupport.GetPlayerManager().PlayerList.Count);
			Assert.True(p.Find("Player" + other + "/1(Clone)"), "the rival is not shown");
			// The rival dances one perfect step; we press nothing. At 30 s the game asks for his score.
			Play.Post("point", "{\"pid\":" + other + ",\"plist\":[{\"p\":0,\"ret\":4}]}");
			for (float t = 0; t < 40 && OtherScores() != "1000"; t += 0.5f) p.Wait(0.5f);
			Assert.Equal("1000", OtherScores());
			// Each title follows its dancer's level: the rival's 10, ours 1.
			Assert.Equal(Internationalization.QueryLocalText(10053), p.Label("tb"));
			Assert.Equal(Internationalization.QueryLocalText(10050), p.Label("ta"));
			Assert.False(p.Find("UIEnd(Clone)"), "shown during the dance");
			p.WaitFor("UIEnd(Clone)", 60);
			p.Wait(2.5f);
			Assert.Equal(rival, p.Label("UIResultOther(Clone)/NAME"));
			Assert.Equal("No.1", p.Label("UIResultOther(Clone)/RANKNUM"));
			Assert.Equal("No.2", p.Label("UIResultSelf(Clone)/RANKNUM"));

			p.Do("click UIResultOther(Clone)/BTNPRAISE");
			p.Do("click UIResultOther(Clone)/BTNAPPLY");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10018), p.Pending());
			p.Do("yes");
			Assert.Equal(1, (int)Play.Post("getplayerlist", "{\"accountid\":" + account + "}")["list"][0]["loveliness"]);
			JsonData asks = Play.Post("getapplicate", "{\"pid\":" + other + "}")["list"];
			Assert.Equal(me, (string)asks[0]["name"]);
			// Without a click the result screen goes back after 30 s.
			p.Wait(31);
			Assert.True(p.Find("UIBATTLE"), "back at the battle panel");
		}
	}

	[Fact]
	public void QuickBattleWithNobodyFreeDancesAgainstRobots()
	{
		using (Play p = Play.InMenu())
		{
			p.Do("click BATTLE");
			p.Do("shake");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(19), p.Pending());
			p.Do("yes");
			p.Wait(5);
			Assert.True(p.Find("Game"), "the dance did not start");
			Assert.True(Game.SingleMode);
			int dancers = GameSupport.GetPlayerManager().PlayerList.Count;
			Assert.InRange(dancers, 2, 4);
			// The robots' scores move with each reply to the player's reports (the first after six results).
			for (float t = 0; t < 40 && OtherScores() == ""; t += 0.5f) p.Wait(0.5f);
			Assert.NotEqual("", OtherScores());
			// The result lists the player (from the server) and a made-up row for each robot.
			p.WaitFor("UIEnd(Clone)", 40);
			p.Wait(2.5f);
			Assert.Equal(dancers, p.Count("RANKNUM"));
		}
	}

	/// <summary>The scores shown for the other dancers during the dance.</summary>
	static string OtherScores()
	{
		string scores = "";
		foreach (GameObject go in PlayerLoop.ActiveObjects())
		{
			if (go.name != "SCORE" || go.transform.parent.name != "UIShowItem(Clone)") continue;
			UILabel name = go.transform.parent.Find("NAME").GetComponent<UILabel>();
			if (name.text != GameSupport.GetPlayerManager().GetMain().Nick) scores += go.GetComponent<UILabel>().text;
		}
		return scores;
	}

	[Fact]
	public void TutorialGuidesSendsNoReportsAndOffersAReplay()
	{
		using (Play p = Play.InMenu())
		{
			string log = Play.Log(() =>
			{
				p.Do("click HELP");
				Assert.Equal(Internationalization.QueryLocalText(1001), p.Pending());
				p.Do("no");
				p.Wait(2);
				Assert.True(p.Find("Menu"), "declining stays in the menu");
				p.Do("click HELP");
				p.Do("yes");
				p.Wait(8);
				Assert.Equal(Internationalization.QueryLocalText(1003), p.Label("GUID"));
				p.Wait(30);
			});
			Assert.DoesNotContain("/readybattle", log);
			Assert.DoesNotContain("/point", log);
			Assert.DoesNotContain("/battlereport", log);
			Assert.Equal(Internationalization.QueryLocalText(1002), p.Pending());
			p.Do("yes");
			p.Wait(0.5f);
			Assert.True(p.Find("UIbegin(Clone)"), "the countdown starts again");
			p.Wait(40);
			Assert.Equal(Internationalization.QueryLocalText(1002), p.Pending());
			p.Do("no");
			p.Wait(3);
			Assert.True(p.Find("Menu"), "no leaves for the menu");
		}
	}
}
