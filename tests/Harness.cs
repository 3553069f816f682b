using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using LitJson;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using GameServerStub;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game from scene 0 in process, as the player does, against one server stand-in on
/// loopback shared by all tests. Each game gets its own data folder, so a new device account.
/// </summary>
public class Play : IDisposable
{
	/// <summary>The server shared by the tests that need no server of their own.</summary>
	public static readonly GameServer Server;
	public static readonly int Port;

	[DllImport("__Internal")]
	static extern int UnityStub_Answer(string kind, string text);
	[DllImport("__Internal")]
	static extern IntPtr UnityStub_Pending();

	static Play()
	{
		Port = FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + Port);
		Server = GameServer.Start(Port, PlayerLoop.ProjectRoot);
	}

	public string DataPath;

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public Play() : this(null) { }

	/// <summary>Starts the game; dataPath reuses an earlier player's folder (a second start).</summary>
	public Play(string dataPath)
	{
		while (UnityStub_Answer("no", "") == 1) { }
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		PlayerLoop.DataPath = DataPath;
		PlayerLoop.Reset();
		// A new app start: the menu's static panel choice is at its default, so the menu opens its main panel.
		Menu.OptType = Menu.OptUI.OptNormal;
		PlayerLoop.Start();
		Wait(2);
	}

	/// <summary>A player name no other test has taken: the random names are few, and a taken one is refused.</summary>
	public static string NewName(string prefix = "p")
	{
		return prefix + Guid.NewGuid().ToString("N").Substring(0, 7);
	}

	/// <summary>A new player's character (sex FEMALE or MALE, a name of its own when null) in the menu.</summary>
	public static Play InMenu(string sex = "FEMALE", string name = null)
	{
		Play p = new Play();
		p.Do("click UID");
		p.Wait(3);
		p.Do("click " + sex);
		p.Do("type INPUT " + (name ?? NewName()));
		p.Do("click JOIN");
		p.Wait(4);
		Assert.True(p.Find("Menu"), "menu did not open");
		return p;
	}

	/// <summary>A second start of an earlier player (its data folder), logged in again to the menu.</summary>
	public static Play Again(string dataPath)
	{
		Play p = new Play(dataPath);
		p.Do("click UID");
		p.Wait(3);
		Assert.True(p.Find("Menu"), "menu did not open");
		return p;
	}

	/// <summary>The game's log (its requests and replies) while body runs.</summary>
	public static string Log(Action body)
	{
		TextWriter old = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { body(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}

	public string Do(string command)
	{
		return Commands.Execute(command);
	}

	public void Wait(float seconds)
	{
		PlayerLoop.Run(seconds);
	}

	/// <summary>Lets the game run, frame by frame, until the object at path shows (at most max seconds).</summary>
	public void WaitFor(string path, float max = 20)
	{
		for (float t = 0; t < max && !Find(path); t += 1 / 60f) Wait(1 / 60f);
		Assert.True(Find(path), path + " did not show");
	}

	/// <summary>The text of the newest open native box or page, "" when none.</summary>
	public string Pending()
	{
		return Marshal.PtrToStringAnsi(UnityStub_Pending());
	}

	/// <summary>The active object at a player path (`NAME`, `A/B`, `NAME#k`, as the commands take), or null.</summary>
	public GameObject Find(string path)
	{
		return Commands.Active(path);
	}

	/// <summary>The text of the label at a player path; fails when it is not shown.</summary>
	public string Label(string path)
	{
		GameObject go = Find(path);
		Assert.True(go, path + " is not shown");
		return go.GetComponent<UILabel>().text;
	}

	/// <summary>The menu's six stamina slots, x filled, - empty.</summary>
	public string Slots()
	{
		string s = "";
		for (int i = 0; i < 6; i++)
			s += Find("PROPERTY/" + i).GetComponent<UISprite>().spriteName == "UI_ButtonBack11" ? "x" : "-";
		return s;
	}

	/// <summary>How many active objects are named name.</summary>
	public int Count(string name)
	{
		int n = 0;
		foreach (GameObject go in PlayerLoop.ActiveObjects())
			if (go.name == name) n++;
		return n;
	}

	static readonly HttpClient http = new HttpClient();

	/// <summary>Another player's request, sent to the server the game talks to; req is JSON text or an object.</summary>
	public static JsonData Post(string wire, object req)
	{
		string json = req as string ?? JsonMapper.ToJson(req);
		FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "json", json } });
		string url = Environment.GetEnvironmentVariable("GAME_SERVER") + "/" + wire;
		return JsonMapper.ToObject(http.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>Another player, made on the server by a new device's logon and its character; returns its pid.</summary>
	public static long OtherPlayer(string name)
	{
		int account = (int)Post("logon", new { usemc = 1, user = "", pwd = "", mcno = Guid.NewGuid().ToString("N") })["accountid"];
		return (int)Post("createchar", new { accountid = account, sex = 1, name = name })["list"][0]["playerid"];
	}

	public void Dispose()
	{
		while (UnityStub_Answer("no", "") == 1) { }
		PlayerLoop.Reset();
	}
}

/// <summary>
/// A server stand-in of the test class's own, so that the test can read and set the server's
/// state; the game started in the test talks to it.
/// </summary>
public class OwnServer : IDisposable
{
	public readonly GameServer server;

	public OwnServer()
	{
		int port = Play.FreePort();
		server = GameServer.Start(port, PlayerLoop.ProjectRoot);
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
	}

	public virtual void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + Play.Port);
	}
}
