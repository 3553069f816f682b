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
		PlayerLoop.Reset();
		PlayerLoop.DataPath = DataPath;
		PlayerLoop.Reset();
		PlayerLoop.Start();
		Wait(2);
	}

	public string Do(string command)
	{
		return Commands.Execute(command);
	}

	public void Wait(float seconds)
	{
		PlayerLoop.Run(seconds);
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

	public string Label(string name)
	{
		GameObject go = Find(name);
		Assert.True(go, name + " is not shown");
		return go.GetComponent<UILabel>().text;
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
