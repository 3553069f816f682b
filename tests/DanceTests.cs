using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: pick a song, single and quick battles, the dance, the results, the tutorial.</summary>
public class DanceTests : IDisposable
{
	/// <summary>After each test: the menu's static panel choice back at its default, so the next game opens the main menu.</summary>
	public void Dispose()
	{
		Menu.OptType = Menu.OptUI.OptNormal;
	}

	/// <summary>A request to the shared server stand-in, as another device would send it.</summary>
	public static JsonData Post(string wire, string json)
	{
		using (HttpClient http = new HttpClient())
		{
			FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "json", json } });
			string text = http.PostAsync("http://127.0.0.1:" + Play.Port + "/" + wire, form).Result.Content.ReadAsStringAsync().Result;
			return JsonMapper.ToObject(text);
		}
	}

	/// <summary>A second player made on the server: its account id and pid.</summary>
	public static long[] OtherPlayer(string name)
	{
		JsonData logon = Post("logon", "{\"usemc\":1,\"user\":\"\",\"pwd\":\"\",\"mcno\":\"" + Guid.NewGuid().ToString("N") + "\"}");
		int account = (int)logon["accountid"];
		JsonData made = Post("createchar", "{\"accountid\":" + account + ",\"sex\":1,\"name\":\"" + name + "\"}");
		return new long[] { account, (long)(int)made["list"][0]["playerid"] };
	}

	/// <summary>A new player at the menu (a new app start: the menu's static panel choice is at its default).</summary>
	public static Play AtMenu()
	{
		Menu.OptType = Menu.OptUI.OptNormal;
		Play p = new Play();
		p.Do("click UID");
		p.Wait(3);
		p.Do("click FEMALE");
		// A name of its own: the random names are few, and a taken one is refused.
		p.Do("type INPUT D" + Guid.NewGuid().ToString("N").Substring(0, 7));
		p.Do("click JOIN");
		p.Wait(4);
		Assert.True(p.Find("UIMENU"), "the menu did not open");
		return p;
	}

	/// <summary>The first active object named name inside an object named parent.</summary>
	public static GameObject Under(string parent, string name)
	{
		foreach (GameObject go in PlayerLoop.ActiveObjects())
		{
			if (go.name != name) continue;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				if (t.name == parent) return go;
		}
		return null;
	}

	public static string Text(string parent, string name)
	{
		GameObject go = Under(parent, name);
		Assert.True(go, parent + "/" + name + " is not shown");
		return go.GetComponent<UILabel>().text;
	}

	/// <summary>Lets the game run, frame by frame, until the step object shows (at most max seconds).</summary>
	static void WaitStep(Play p, string mount, string name, float max = 20)
	{
		for (float t = 0; t < max && !Under(mount, name); t += 1 / 60f) p.Wait(0.001f);
		Assert.True(Under(mount, name), "step " + mount + "/" + name + " did not show");
	}

	static void WaitFor(Play p, string name, float max)
	{
		for (float t = 0; t < max && !p.Find(name); t += 0.1f) p.Wait(0.1f);
		Assert.True(p.Find(name), name + " did not show");
	}

	/// <summary>The game's log (its requests and replies) while body runs.</summary>
	static string Log(Action body)
	{
		TextWriter old = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { body(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}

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
		using (Play p = AtMenu())
		{
			long pid = PlayerManager.MainID;
			// An earlier dance of Morning Light (normal): three hits, 2600 points.
			Post("singlebattle", "{\"pid\":" + pid + ",\"musicid\":102}");
			Post("point", "{\"pid\":" + pid + ",\"plist\":[{\"p\":0,\"ret\":4},{\"p\":1,\"ret\":4},{\"p\":2,\"ret\":3}]}");
			Post("battlereport", "{\"pid\":" + pid + "}");

			p.Do("click SELECT");
			p.Wait(1);
			p.Do("click MUSIC_NORMAL");
			Assert.Equal("MUSIC_NORMAL is disabled", p.Do("click MUSIC_NORMAL"));
			Assert.Equal("Morning Light", Text("MUSICLIST", "NAME"));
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
		using (Play p = AtMenu())
		{
			Player main = GameSupport.GetPlayerManager().GetMain();
			int money = main.Money, exp = main.CurExp;
			p.Do("click SELECT");
			p.Wait(1);
			p.Do("click MUSICLIST/UIMusicItem(Clone)");    // Morning Light, easy (morning_easy.xml)
			p.Wait(1);
			string log = Log(() =>
			{
				p.Do("click START_GAME");
				// Steps 0-4 go by unpressed. Step 5: a tap ring on the left, pressed as it closes.
				WaitStep(p, "17", "TouchDuration(Clone)", 40);
				p.Wait(1.45f);
				p.Do("press TouchDanceStepLeft/17/TouchDuration(Clone)");
				Assert.False(Under("17", "TouchDuration(Clone)"), "a tapped ring goes");
				// Step 6: a hold, held until it fills (1 s).
				WaitStep(p, "2", "TouchInterval(Clone)");
				p.Wait(1.45f);
				p.Do("press TouchDanceStepRigth/2/TouchInterval(Clone)");
				p.Wait(1.2f);
				// Step 7 goes by. Step 8: numbers 1, 2 in order, then Yes; a wrong first number starts over.
				WaitStep(p, "5", "1");
				p.Do("press TouchDanceStepRigth/7/2");
				p.Do("press TouchDanceStepRigth/5/1");
				Assert.Equal("TouchDanceStepRigth/5/1 is disabled", p.Do("press TouchDanceStepRigth/5/1"));
				p.Do("press TouchDanceStepRigth/7/2");
				p.Wait(1.38f);
				p.Do("press TouchDanceStepRigth/20/TouchYes(Clone)");
				// Step 9: a hold let go early is dropped: no grade, no miss.
				WaitStep(p, "14", "TouchInterval(Clone)");
				p.Wait(1.45f);
				p.Do("press TouchDanceStepLeft/14/TouchInterval(Clone)");
				p.Wait(0.2f);
				p.Do("release TouchDanceStepLeft/14/TouchInterval(Clone)");
				WaitFor(p, "UIEnd(Clone)", 15);
				p.Wait(2.5f);
			});
			// Five misses, then every result in order, none dropped: tap, hold twice, miss, Yes.
			Assert.Equal("11111" + "44414", Grades(log));
			Assert.Equal("4000", Text("UIResultSelf(Clone)", "SCORE"));
			Assert.Equal("Morning Light", Text("HEAD", "NAME"));
			Assert.Equal(money + 40, main.Money);
			Assert.Equal(exp + 20, main.CurExp);
			Assert.Equal("20", Text("HEAD", "EXP"));
			p.Do("click BTNRETURN");
			p.Wait(3);
			Assert.True(p.Find("UIMUSIC"), "back at the song list");
		}
	}

	[Fact]
	public void QuickBattleAgainstAWaitingPlayerThenLikeAndBefriendHim()
	{
		string rival = "Rival" + Guid.NewGuid().ToString("N").Substring(0, 5);
		using (Play p = AtMenu())
		{
			long[] other = OtherPlayer(rival);
			Assert.Equal(19, (int)Post("quickbattle", "{\"pid\":" + other[1] + "}")["ret"]);
			string me = GameSupport.GetPlayerManager().GetMain().Nick;
			p.Do("click BATTLE");
			p.Do("click BTNWAVE");
			p.Wait(5);
			Assert.False(Game.SingleMode);
			Assert.Equal(2, GameSupport.GetPlayerManager().PlayerList.Count);
			// The rival dances one perfect step; we press nothing.
			Post("point", "{\"pid\":" + other[1] + ",\"plist\":[{\"p\":0,\"ret\":4}]}");
			WaitFor(p, "UIEnd(Clone)", 60);
			p.Wait(2.5f);
			Assert.Equal(rival, Text("UIResultOther(Clone)", "NAME"));
			Assert.Equal("No.1", Text("UIResultOther(Clone)", "RANKNUM"));
			Assert.Equal("No.2", Text("UIResultSelf(Clone)", "RANKNUM"));

			p.Do("click UIResultOther(Clone)/BTNPRAISE");
			p.Do("click UIResultOther(Clone)/BTNAPPLY");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10018), p.Pending());
			p.Do("yes");
			Assert.Equal(1, (int)Post("getplayerlist", "{\"accountid\":" + other[0] + "}")["list"][0]["loveliness"]);
			JsonData asks = Post("getapplicate", "{\"pid\":" + other[1] + "}")["list"];
			Assert.Equal(me, (string)asks[0]["name"]);
			// Without a click the result screen goes back after 30 s.
			p.Wait(31);
			Assert.True(p.Find("UIBATTLE"), "back at the battle panel");
		}
	}

	[Fact]
	public void QuickBattleWithNobodyFreeDancesAgainstRobots()
	{
		using (Play p = AtMenu())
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
			for (float t = 0; t < 40 && RobotScores() == ""; t += 0.5f) p.Wait(0.5f);
			Assert.NotEqual("", RobotScores());
			// The result lists the player (from the server) and a made-up row for each robot.
			WaitFor(p, "UIEnd(Clone)", 40);
			p.Wait(2.5f);
			int rows = 0;
			foreach (GameObject go in PlayerLoop.ActiveObjects())
				if (go.name == "RANKNUM") rows++;
			Assert.Equal(dancers, rows);
		}
	}

	static string RobotScores()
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
		using (Play p = AtMenu())
		{
			string log = Log(() =>
			{
				p.Do("click HELP");
				Assert.Equal(Internationalization.QueryLocalText(1001), p.Pending());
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
		}
	}
}
