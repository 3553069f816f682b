/*
 * Drives the friend screen through the player's commands, while the other side of each friendship
 * is played by direct posts to the shared server through Play.Post. Helpers set up the starting
 * point. OtherPlayer makes a player that exists only on the server, MakeFriends sends a request
 * each way, and FriendScene or OpenFriends log a fresh character into the menu and open the friend
 * screen. Each test then clicks through the screen and checks both what the labels show and what
 * the server's own list replies hold, with Names pulling the player names out of those replies.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 8: friends and private chat, driven by the player's commands.</summary>
public class FriendTests
{
	/// <summary>
	/// Sends a request from a to b by b's name and then from b to a by a's name, and fails unless
	/// both replies carry ret 0; the tests built on this then see each as the other's friend.
	/// </summary>
	static void MakeFriends(long a, string aName, long b, string bName)
	{
		Assert.Equal(0, (int)Play.Post("reqfriend", "{\"pid\":" + a + ",\"tgname\":\"" + bName + "\"}")["ret"]);
		Assert.Equal(0, (int)Play.Post("reqfriend", "{\"pid\":" + b + ",\"tgname\":\"" + aName + "\"}")["ret"]);
	}

	/// <summary>A new player a, friend of another new player b (made on the server), in the friend scene.</summary>
	static Play FriendScene(out string a, out long aPid, out string b, out long bPid)
	{
		a = Play.NewName();
		b = Play.NewName();
		// b is made on the server before the game starts, while a is the game's own character, so
		// a's pid can only be read from PlayerManager after InMenu has logged it in.
		bPid = Play.OtherPlayer(b);
		Play p = Play.InMenu("MALE", a);
		aPid = PlayerManager.MainID;
		// The friendship is made after login but before the friend screen opens, so the screen's
		// first list already holds b.
		MakeFriends(aPid, a, bPid, b);
		p.Do("click FRIEND");
		p.Wait(3);
		return p;
	}

	static List<string> Names(JsonData reply)
	{
		List<string> names = new List<string>();
		// A row is read by its name key when it has one and by givename otherwise, so the same
		// helper serves replies that name the player under either key; an empty list gives an
		// empty result, which the Assert.Empty checks rely on.
		foreach (JsonData it in reply["list"]) names.Add((string)it[it.ContainsKey("name") ? "name" : "givename"]);
		return names;
	}

	static string Pid(long pid)
	{
		// The body that getfriend, getapplicate and getpowerlist take in these tests: only the
		// asking player's pid.
		return "{\"pid\":" + pid + "}";
	}

	/// <summary>A new player named name in the friend scene.</summary>
	static Play OpenFriends(string name)
	{
		// Unlike FriendScene, this makes no friend, so the list starts empty and the caller sets
		// up requests or searches itself.
		Play p = Play.InMenu("MALE", name);
		p.Do("click FRIEND");
		p.Wait(3);
		Assert.True(p.Find("UIFRIEND"), "friend screen did not open");
		return p;
	}

	[Fact]
	public void FriendListShowsCountAndReturnGoesBack()
	{
		string a, b;
		long aPid, bPid;
		using (Play p = FriendScene(out a, out aPid, out b, out bPid))
		{
			// The button's text ends, after a line break, with the friend count over 50; a single
			// friend gives 1/50.
			Assert.EndsWith("\n1/50", p.Label("BT_FRIEND/TEXT"));
			Assert.Equal(b, p.Label("FRIENDLIST/NAME"));
			p.Do("click BT_RETURN");
			p.Wait(3);
			Assert.True(p.Find("Menu"), "back in the menu");
		}
	}

	[Fact]
	public void AcceptOneRequestAndRefuseAnother()
	{
		string a = Play.NewName(), b = Play.NewName(), c = Play.NewName();
		long bPid = Play.OtherPlayer(b), cPid = Play.OtherPlayer(c);
		using (Play p = Play.InMenu("MALE", a))
		{
			long aPid = PlayerManager.MainID;
			// Both requests reach a before the friend screen opens, b's first, so the request list
			// shows b as NAME#1 and c as NAME#2.
			Play.Post("reqfriend", "{\"pid\":" + bPid + ",\"tgname\":\"" + a + "\"}");
			Play.Post("reqfriend", "{\"pid\":" + cPid + ",\"tgname\":\"" + a + "\"}");
			p.Do("click FRIEND");
			p.Wait(3);
			p.Do("click BT_REQUEST");
			p.Wait(2);
			Assert.Equal(b, p.Label("NAME#1"));
			Assert.Equal(c, p.Label("NAME#2"));
			// ACCEPT#1 answers b's row; only c's row is left after that, so the plain REFUSE path
			// can only be c's button.
			p.Do("click FRIENDLIST/ACCEPT#1");
			p.Wait(1);
			p.Do("click REFUSE");
			p.Wait(1);
			Assert.False(p.Find("ACCEPT"), "answered rows go away");
			Assert.EndsWith("\n1/50", p.Label("BT_FRIEND/TEXT"));
			// The result is checked from both ends on the server: a's friends are b alone, a has
			// no requests left, and c, refused, has no friends.
			Assert.Equal(new List<string> { b }, Names(Play.Post("getfriend", Pid(aPid))));
			Assert.Empty(Names(Play.Post("getapplicate", Pid(aPid))));
			Assert.Empty(Names(Play.Post("getfriend", Pid(cPid))));
		}
	}

	[Fact]
	public void SearchByNameAndAskToBeFriends()
	{
		string a = Play.NewName(), b = Play.NewName();
		long bPid = Play.OtherPlayer(b);
		using (Play p = OpenFriends(a))
		{
			p.Do("type BT_INPUT " + b);
			p.Do("click BT_SERACH");
			p.Wait(2);
			Assert.Equal(b, p.Label("FRIENDLIST/NAME"));
			p.Do("click ADD");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10018), p.Pending());
			p.Do("yes");
			// Once yes is answered the ADD button goes, so the request cannot be sent twice, and
			// b's pending requests then hold exactly a.
			Assert.False(p.Find("ADD"), "a row asks once");
			Assert.Equal(new List<string> { a }, Names(Play.Post("getapplicate", Pid(bPid))));

			// A name made by prefixing b's matches no player, and the list must then be emptied
			// rather than keep the earlier row.
			p.Do("type BT_INPUT nobody" + b);
			p.Do("click BT_SERACH");
			p.Wait(2);
			Assert.Equal(0, p.Find("FRIENDLIST").transform.childCount);
		}
	}

	[Fact]
	public void ShakeAndNearbyFindOthers()
	{
		string a = Play.NewName(), b = Play.NewName();
		long bPid = Play.OtherPlayer(b);
		using (Play p = OpenFriends(a))
		{
			// GAME_LOCATION is not set: the device reports Hanoi (21.0285,105.8542).
			Play.Post("shake_friend", "{\"pid\":" + bPid + ",\"lat\":21.03,\"lng\":105.85}");
			// b shook on the server first, near the position the device reports, so a's shake
			// finds b; the row is looked up under an object named after b.
			p.Do("click BT_SHAKE");
			p.Do("shake");
			p.Wait(2);
			Assert.Equal(b, p.Label("FRIENDLIST/" + b + "/NAME"));
			// The nearby list must take in b on the strength of that same shake, with no further
			// post.
			p.Do("click BT_NEAR");
			p.Wait(2);
			Assert.True(p.Find(b), "a player who shook nearby is near");
		}
	}

	[Fact]
	public void DeleteFriendOnlyAfterConfirm()
	{
		string a, b;
		long aPid, bPid;
		using (Play p = FriendScene(out a, out aPid, out b, out bPid))
		{
			// The first click only asks. Answering no must leave the row in place, and only the
			// second click's yes removes the friend.
			p.Do("click DELETE");
			Assert.Equal(Internationalization.QueryLocalText(10029), p.Pending());
			p.Do("no");
			p.Wait(1);
			Assert.True(p.Find("DELETE"), "no keeps the friend");
			p.Do("click DELETE");
			p.Do("yes");
			p.Wait(2);
			Assert.False(p.Find("DELETE"), "the row is gone");
			// b's own friend list on the server is read, so the delete is seen to reach the other
			// side too.
			Assert.Empty(Names(Play.Post("getfriend", Pid(bPid))));
		}
	}

	[Fact]
	public void GiveStaminaReachesFriend()
	{
		string a, b;
		long aPid, bPid;
		using (Play p = FriendScene(out a, out aPid, out b, out bPid))
		{
			p.Do("click Send");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(10030), p.Pending());
			p.Do("yes");
			// After one gift the Send button is disabled, and the gift shows in b's power list
			// under a's name.
			Assert.Equal("Send is disabled", p.Do("click Send"));
			Assert.Equal(new List<string> { a }, Names(Play.Post("getpowerlist", Pid(bPid))));
			// The rows are the server's list of now: on coming back Send stays disabled, and a
			// friend who deleted us is gone.
			p.Do("click BT_RETURN");
			p.Wait(3);
			p.Do("click FRIEND");
			p.Wait(3);
			Assert.Equal("Send is disabled", p.Do("click Send"));
			// b ends the friendship from the server while a is on the screen; switching to the
			// request tab and back makes the screen fetch the list again, which must then be empty
			// with a count of 0/50.
			Play.Post("delfriend", "{\"pid\":" + bPid + ",\"tgname\":\"" + a + "\"}");
			p.Do("click BT_REQUEST");
			p.Wait(1);
			p.Do("click BT_FRIEND");
			p.Wait(2);
			Assert.False(p.Find("FRIENDLIST/" + b), "the deleted friend is not listed");
			Assert.EndsWith("\n0/50", p.Label("BT_FRIEND/TEXT"));
		}
	}

	[Fact]
	public void UnreadMarkFromPollClearsWhenChatOpens()
	{
		string a, b;
		long aPid, bPid;
		using (Play p = FriendScene(out a, out aPid, out b, out bPid))
		{
			Assert.False(p.Find("FRIENDLIST/Exclamatory"));
			// b's message goes straight to the server, and nothing shows until the screen next
			// polls, so the test waits 11 s; opening the chat with b must clear the mark and show
			// hi.
			Play.Post("chat", "{\"pid\":" + bPid + ",\"tgname\":\"" + a + "\",\"msgtype\":0,\"msg\":\"1|0|hi\",\"channel\":0}");
			p.Wait(11);
			Assert.True(p.Find("FRIENDLIST/Exclamatory"), "the poll marks the friend");
			p.Do("click ICON");
			p.Wait(1);
			Assert.False(p.Find("FRIENDLIST/Exclamatory"));
			Assert.Equal("hi", p.Label("CHATLIST/TALK"));
		}
	}

	[Fact]
	public void PrivateTextBothWays()
	{
		string a, b;
		long aPid, bPid;
		using (Play p = FriendScene(out a, out aPid, out b, out bPid))
		{
			p.Do("click ICON");
			p.Wait(1);
			Assert.Equal(b, p.Label("CHAT_TARGET"));
			// ChatItem00000 is the first row of the chat list and ChatItem00001 the second.
			p.Do("click SwitchButton");
			p.Do("type ChatInput hello");
			p.Do("click ChatSend");
			p.Wait(1);
			Assert.Equal("hello", p.Label("ChatItem00000/TALK"));
			// b reads the sent line from the server, where the stored msg carries a prefix ahead
			// of the typed hello.
			JsonData got = Play.Post("receivechat", "{\"pid\":" + bPid + ",\"tgname\":\"" + a + "\"}");
			Assert.Equal("1|0|hello", (string)got["chat"][0]["msg"]);
			// b's reply, sent with a different prefix, must show as the second row within 6 s with
			// no click from a.
			Play.Post("chat", "{\"pid\":" + bPid + ",\"tgname\":\"" + a + "\",\"msgtype\":0,\"msg\":\"0|0|hi back\",\"channel\":0}");
			p.Wait(6);
			Assert.Equal("hi back", p.Label("ChatItem00001/TALK"));
		}
	}

	[Fact]
	public void PrivateVoiceIsUploadedAndPlayedByTheOther()
	{
		string a = Play.NewName(), b = Play.NewName(), aData;
		long aPid, bPid;
		// a is created and closed again only to keep its data folder for a second start; it must
		// exist first so that b can befriend it by name.
		using (Play p = Play.InMenu("MALE", a))
		{
			aPid = PlayerManager.MainID;
			aData = p.DataPath;
		}
		using (Play p = Play.InMenu("MALE", b))
		{
			bPid = PlayerManager.MainID;
			MakeFriends(aPid, a, bPid, b);
			p.Do("click FRIEND");
			p.Wait(3);
			p.Do("click ICON");
			p.Wait(1);
			// A 2.5 s hold of the speak button makes a clip whose row reads 2''.
			p.Do("press CHATSPEAKBTN");
			p.Wait(2.5f);
			p.Do("release CHATSPEAKBTN");
			p.Wait(1);
			Assert.Equal("2''", p.Label("ChatItem00000/TALK"));
		}
		// a starts again from its saved folder, finds the same 2'' row, and on SPEAKWAVE plays a
		// clip that must run longer than 1.5 s.
		using (Play p = Play.Again(aData))
		{
			p.Do("click FRIEND");
			p.Wait(3);
			p.Do("click ICON");
			p.Wait(1);
			Assert.Equal("2''", p.Label("ChatItem00000/TALK"));
			p.Do("click SPEAKWAVE");
			p.Wait(0.5f);
			Assert.True(p.Find("FRAMESPEAK"), "the row shows it speaking");
			AudioSource source = p.Find("UICHAT").GetComponent<AudioSource>();
			Assert.True(source.isPlaying);
			Assert.True(source.clip.length > 1.5f, "the clip is the recorded seconds");
		}
	}
}
