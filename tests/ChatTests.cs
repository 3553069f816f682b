/*
 * Each test drives the game client through the Play helper and talks to the game server directly
 * through Play.Post, using freshly named characters so runs do not collide. A second character,
 * made by Play.OtherPlayer, acts as the other side: it sends public chat through the server's
 * pubchat call, or its received chat is read back through subchat. UI checks go by object names,
 * and Texts reads numbered duplicates through the "#k" suffix. Horns are bought on the server
 * while no client session is open, and only then is the game opened, so it sees the new count.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 9: public chat (world, hall and room channels, text and voice, horns).</summary>
public class ChatTests
{
	/// <summary>A character that owns big horns (bought on the server), logged in again so the game knows them.</summary>
	static Play WithHorns(string name, int big, out long pid)
	{
		string data;
		// The first session only creates the character and records its id and data folder.
		// Disposing it before the purchases means Play.Again reopens the same data with the
		// server's new horn count. The loop buys item 9001 once per horn, so big = 0 buys nothing.
		using (Play p = Play.InMenu("MALE", name))
		{
			pid = PlayerManager.MainID;
			data = p.DataPath;
		}
		for (int i = 0; i < big; i++)
			Assert.Equal(0, (int)Play.Post("buyproperty", "{\"pid\":" + pid + ",\"itemid\":9001}")["ret"]);
		return Play.Again(data);
	}

	static List<string> Texts(Play p, string path)
	{
		List<string> texts = new List<string>();
		// Matches are numbered from 1, and the loop stops at the first missing index, so the list
		// is empty when path#1 does not exist.
		for (int k = 1; p.Find(path + "#" + k); k++) texts.Add(p.Label(path + "#" + k));
		return texts;
	}

	static void Send(Play p, string text)
	{
		p.Do("click BTNTALKSEND");
		p.Do("type Input " + text);
		p.Do("click BTNSENDTEXT");
		// The wait gives the client time to send the message and handle the reply before the
		// caller checks anything.
		p.Wait(1);
	}

	static string Msg(long pid, int channel, string text)
	{
		// The text goes into the JSON as it is, so it must not contain a quote or a backslash. For
		// example, Msg(5, 2, "hi") gives {"pid":5,"msgtype":0,"msg":"1|0|hi","channel":2}.
		return "{\"pid\":" + pid + ",\"msgtype\":0,\"msg\":\"1|0|" + text + "\",\"channel\":" + channel + "}";
	}

	[Fact]
	public void WorldMessageSpendsHornAndNoHornIsRefused()
	{
		string a = Play.NewName();
		long aPid, bPid = Play.OtherPlayer(Play.NewName());
		using (Play p = WithHorns(a, 1, out aPid))
		{
			p.Do("click BTNTALKSEND");
			Assert.Equal("1", p.Label("LABELSPEAKER"));
			Assert.Equal("SpeakBig", p.Find("SPEAKERICON").GetComponent<UISprite>().spriteName);
			p.Do("type Input hello " + a);
			p.Do("click BTNSENDTEXT");
			p.Wait(1);
			Assert.False(p.Find("UIPOPSEND(Clone)"), "the popup closes");
			Assert.Equal("hello " + a, p.Label("MINICHAT/LABELTEXT"));
			Assert.Equal(0, GameSupport.GetPlayerManager().GetMain().BigBugle);
			p.Do("click BTNTALKADD");
			p.Wait(1);
			// The newest message is the last row, so the text just sent must be at the end of the
			// list.
			Assert.Equal("hello " + a, Texts(p, "SPEAKLIST/TALK")[Texts(p, "SPEAKLIST/TALK").Count - 1]);

			// The only horn was spent above, so this second world message must be refused. The
			// refusal shows as the pending question with local text 5, and the server history
			// checked below must not contain the message either.
			Send(p, "again " + a);
			Assert.Equal(Internationalization.QueryLocalText(5), p.Pending());
			p.Do("yes");
			Assert.DoesNotContain("again " + a, Texts(p, "SPEAKLIST/TALK"));
			p.Do("click BTNTALKMINUS");
			p.Wait(1);
			Assert.True(p.Find("MINICHAT"), "the bar comes back");
		}
		JsonData got = Play.Post("subchat", "{\"pid\":" + bPid + ",\"channel\":2,\"time\":0}");
		List<string> msgs = new List<string>();
		foreach (JsonData m in got["chat"]) msgs.Add((string)m["msg"]);
		Assert.Contains("1|0|hello " + a, msgs);
		Assert.DoesNotContain("1|0|again " + a, msgs);
	}

	[Fact]
	public void PublicMessagesReachMenuHallAndRoomOnTheirChannels()
	{
		string a = Play.NewName(), b = Play.NewName();
		long aPid, bPid = Play.OtherPlayer(b);
		Play.Post("buyproperty", "{\"pid\":" + bPid + ",\"itemid\":9001}");
		Play.Post("buyproperty", "{\"pid\":" + bPid + ",\"itemid\":9003}");
		using (Play p = WithHorns(a, 1, out aPid))
		{
			Assert.Equal(0, (int)Play.Post("pubchat", Msg(bPid, 2, "world " + b))["ret"]);
			p.Wait(11);
			Assert.Equal("world " + b, p.Label("MINICHAT/LABELTEXT"));

			p.Do("click HALL");
			p.Wait(1);
			p.Do("click BTNLOW");
			p.Wait(2);
			Assert.True(p.Find("UIHALL"), "hall list did not open");
			Play.Post("enterdance", "{\"pid\":" + bPid + ",\"roomtype\":2}");
			Assert.Equal(0, (int)Play.Post("pubchat", Msg(bPid, 1, "hall " + b))["ret"]);
			p.Wait(6);
			Assert.Equal("hall " + b, p.Label("MINICHAT/LABELTEXT"));

			p.Do("click BTNROOMCREATE");
			p.Do("click BTNPOPCREATE");
			p.Wait(4);
			Assert.True(p.Find("UIROOM"), "room did not open");
			// The room is found by its listed name, which RoomOf matches against the creating
			// character's name.
			Assert.Equal(0, (int)Play.Post("enterroom", "{\"pid\":" + bPid + ",\"roomtype\":2,\"roomid\":" + RoomOf(a) + ",\"roompass\":\"\"}")["ret"]);
			Assert.Equal(0, (int)Play.Post("pubchat", Msg(bPid, 0, "room " + b))["ret"]);
			p.Wait(6);
			Assert.Equal("room " + b, p.Label("MINICHAT/LABELTEXT"));

			// In a room the popup offers room, hall and world.
			p.Do("click BTNTALKSEND");
			p.Do("click POPUPSPEAKER");
			Assert.Equal(new List<string> { "Room", "Hall", "World" }, Texts(p, "Drop-down List/Label"));
		}
	}

	static int RoomOf(string name)
	{
		// Pages are read from 1 upward. The assert fails once the last page (maxpage) has been
		// searched without a match, which is the only way the loop ends without returning.
		for (int page = 1; ; page++)
		{
			JsonData list = Play.Post("roomlist", "{\"roomtype\":2,\"page\":" + page + "}");
			foreach (JsonData r in list["list"])
				if ((string)r["name"] == name) return (int)r["id"];
			Assert.True(page < (int)list["maxpage"], "room not listed");
		}
	}

	[Fact]
	public void PublicVoiceIsSentAndPlayedByAnother()
	{
		string a = Play.NewName(), b = Play.NewName();
		long aPid, bPid;
		using (Play p = WithHorns(b, 1, out bPid))
		{
			p.Do("click BTNTALKSEND");
			p.Do("click BTNSWITCH");
			p.Do("press BTNTALKSPEAK");
			Assert.True(p.Find("SPEAKWAVE"), "the recording wave shows");
			p.Wait(2.5f);
			p.Do("release BTNTALKSPEAK");
			p.Wait(1);
			// A recording held for about 2.5 seconds is shown in the chat bar as 2''.
			Assert.Equal("2''", p.Label("MINICHAT/LABELTEXT"));
		}
		using (Play p = WithHorns(a, 0, out aPid))
		{
			p.Wait(2);
			p.Do("click BTNTALKADD");
			p.Wait(1);
			int k = 0;
			while (p.Find("SPEAKLIST/SPEAKWAVE#" + (k + 1))) k++;
			Assert.True(k > 0, "no voice row");
			GameObject row = p.Find("SPEAKLIST/SPEAKWAVE#" + k).transform.parent.gameObject;
			Assert.Contains(b, row.transform.Find("PLAYERNAME").GetComponent<UILabel>().text);
			p.Do("click SPEAKLIST/SPEAKWAVE#" + k);
			p.Wait(0.5f);
			Assert.True(row.transform.Find("SPEAKWAVE/FRAMESPEAK").gameObject.activeSelf, "the row shows it speaking");
			AudioSource source = p.Find("MAINCHAT").GetComponent<AudioSource>();
			Assert.True(source.isPlaying);
			// A clip longer than 1.5 seconds shows that the played sound carries the recorded
			// length and is not an empty clip.
			Assert.True(source.clip.length > 1.5f, "the clip is the recorded seconds");
		}
	}
}
