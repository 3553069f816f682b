using System;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Issue 10: halls and rooms, with the other players of a room driven through the server.</summary>
public class RoomTests
{
	// Each test uses its own hall tier, so the rooms of one test do not show in another's list.
	const int Practice = 1, Low = 2, Mid = 3, Advanced = 4, Super = 5;
	static readonly string[] HallButton = { "", "BTNPRACTICE", "BTNLOW", "BTNMID", "BTNADVANCED", "BTNSUPER" };

	/// <summary>The password as the client sends it: Base64 of its UTF-8 MD5.</summary>
	static string Hash(string pwd)
	{
		using (MD5 md5 = MD5.Create()) return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(pwd)));
	}

	/// <summary>Another player (made on the server) opens a room of the tier: its pid and the room id.</summary>
	static long[] OtherRoom(int tier, string name, string pwd)
	{
		long pid = Play.OtherPlayer(Play.NewName(name));
		JsonData r = Play.Post("createroom", "{\"pid\":" + pid + ",\"roomtype\":" + tier + ",\"roomname\":\"" + name + "\",\"pass\":\"" + (pwd == "" ? "" : Hash(pwd)) + "\"}");
		return new long[] { pid, (int)r["roomid"] };
	}

	static JsonData RoomInfo(long pid) { return Play.Post("roominfo", "{\"pid\":" + pid + "}"); }

	/// <summary>A new player at the room list of the tier.</summary>
	static Play AtHall(int tier)
	{
		Play p = Play.InMenu();
		p.Do("click HALL");
		p.Do("click " + HallButton[tier]);
		p.Wait(1.5f);
		Assert.True(p.Find("UIHALL"), "the room list did not open");
		return p;
	}

	/// <summary>The player opens a room of the tier (named name when given) and a new player, made on the
	/// server and named guest, enters it: the guest's pid.</summary>
	static long HostWithGuest(Play p, int tier, string guest, string name = null)
	{
		p.Do("click BTNROOMCREATE");
		if (name != null) p.Do("type ROOMPOPNAME " + name);
		p.Do("click BTNPOPCREATE");
		p.Wait(3);
		long pid = Play.OtherPlayer(guest);
		Enter(pid, tier, PlayerManager.MainID);
		p.Wait(2);
		return pid;
	}

	/// <summary>A guest enters the open room of host.</summary>
	static void Enter(long guest, int tier, long host)
	{
		Play.Post("enterroom", "{\"pid\":" + guest + ",\"roomtype\":" + tier + ",\"roomid\":" + (int)RoomInfo(host)["roomid"] + ",\"roompass\":\"\"}");
	}

	/// <summary>The name plate of a seat (1..4), or null.</summary>
	static GameObject Plate(int seat)
	{
		return Commands.Active("STAND/" + seat + "/PLAYERNAME/UIROOMPLAYER");
	}

	static string PlateName(int seat)
	{
		GameObject plate = Plate(seat);
		return plate ? plate.transform.Find("PLAYERNAME").GetComponent<UILabel>().text : "";
	}

	static string Title(int seat)
	{
		return Plate(seat).transform.Find("PLAYERTITLE").GetComponent<UILabel>().text;
	}

	static bool Shown(GameObject plate, string mark) { return plate.transform.Find(mark).gameObject.activeSelf; }

	[Fact]
	public void EnterAHallAndBrowseItsRoomsPageByPage()
	{
		for (int i = 1; i <= 5; i++) OtherRoom(Super, "Super" + i, "");
		using (Play p = AtHall(Super))
		{
			Assert.Equal("1/2", p.Label("ROOMPAGE"));
			Assert.Equal("Super1", p.Label("ROOMLIST/ROOMNAME"));
			Assert.Equal("1/4", p.Label("ROOMLIST/PLAYERNUM"));
			p.Do("drag UIROOMITEM(Clone) 60");
			p.Wait(0.5f);
			Assert.Equal("2/2", p.Label("ROOMPAGE"));
			Assert.Equal("Super5", p.Label("ROOMLIST/ROOMNAME"));
			p.Do("drag UIROOMITEM(Clone) -60");
			p.Wait(0.5f);
			Assert.Equal("1/2", p.Label("ROOMPAGE"));
			p.Do("click BTNROOMRETURN");
			Assert.True(p.Find("UIGAMEHALL"), "back at the halls");
		}
	}

	[Fact]
	public void CreateARoomOpenThenLockedAndLeaveIt()
	{
		using (Play p = AtHall(Practice))
		{
			long pid = PlayerManager.MainID;
			p.Do("click BTNROOMCREATE");
			p.Do("type ROOMPOPNAME Open House");
			p.Do("click BTNPOPCREATE");
			p.Wait(3);
			Assert.Equal("Open House", p.Label("ROOMNAME"));
			Assert.Equal(GameSupport.GetPlayerManager().GetMain().Nick, PlateName(1));
			Assert.True(Shown(Plate(1), "HOSTSPRITE"));
			JsonData info = RoomInfo(pid);
			Assert.Equal(pid, (long)(int)info["masterid"]);

			// Leave: back at the room list, and the room (now empty) is gone.
			p.Do("click BTNRETURN");
			p.Wait(3);
			Assert.True(p.Find("UIHALL"), "back at the room list");
			Assert.NotEqual(0, (int)RoomInfo(pid)["ret"]);

			p.Do("click BTNROOMCREATE");
			p.Do("type ROOMPOPNAME Closed");
			p.Do("type ROOMPOPPSD secret");
			p.Do("click BTNPOPCREATE");
			p.Wait(3);
			Assert.Equal("Closed", p.Label("ROOMNAME"));
			JsonData list = Play.Post("roomlist", "{\"roomtype\":" + Practice + ",\"page\":1}")["list"];
			Assert.Equal(1, list.Count);
			Assert.Equal(1, (int)list[0]["ispass"]);
		}
	}

	[Fact]
	public void JoinALockedRoomFromTheListWithItsPassword()
	{
		long[] host = OtherRoom(Low, "Locked", "secret");
		using (Play p = AtHall(Low))
		{
			Assert.True(p.Find("UIROOMITEM(Clone)/LOCK"), "the lock shows");
			p.Do("click UIROOMITEM(Clone)");
			p.Do("type ROOMPOPPSD wrong");
			p.Do("click BTNPOPENSURE");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(6), p.Pending());
			p.Do("yes");
			Assert.True(p.Find("UIHALL"), "a wrong password stays at the list");
			p.Do("click UIROOMITEM(Clone)");
			p.Do("type ROOMPOPPSD secret");
			p.Do("click BTNPOPENSURE");
			p.Wait(3);
			Assert.True(p.Find("UIROOM"), "the room did not open");
			Assert.Equal(host[1].ToString(), p.Label("ROOMNUM"));
			Assert.NotEqual("", PlateName(1));
			Assert.Equal(GameSupport.GetPlayerManager().GetMain().Nick, PlateName(2));
			Assert.Equal(2, (int)RoomInfo(host[0])["playernum"]);
		}
	}

	[Fact]
	public void QuickJoinTakesAnOpenRoomAndJoinByNumberFindsTheRoom()
	{
		long[] locked = OtherRoom(Mid, "Locked", "secret");
		long[] open = OtherRoom(Mid, "Open", "");
		using (Play p = AtHall(Mid))
		{
			p.Do("click BTNROOMQUICK");
			p.Wait(3);
			Assert.Equal(open[1].ToString(), p.Label("ROOMNUM"));
			p.Do("click BTNRETURN");
			p.Wait(3);
			p.Do("type ROOMINPUT " + locked[1]);
			p.Do("click BTNROOMGO");
			Assert.True(p.Find("UIPOPPSD"), "the locked room asks its password");
			p.Do("type ROOMPOPPSD secret");
			p.Do("click BTNPOPENSURE");
			p.Wait(3);
			Assert.Equal(locked[1].ToString(), p.Label("ROOMNUM"));
		}
	}

	[Fact]
	public void HostChangesTheSongSeesAGuestReadyAndTriesOutfits()
	{
		using (Play p = AtHall(Advanced))
		{
			string guestName = Play.NewName("Guest");
			long guest = HostWithGuest(p, Advanced, guestName);
			Assert.Equal(guestName, PlateName(2));
			Assert.False(Shown(Plate(2), "READYSPRITE"));

			// A song table whose hard list is shorter: Summer Rain has no hard chart.
			GameSupport.GetMusicManager().MusicList.Remove(303);
			p.Do("click BTNMODIFY");
			Assert.True(p.Find("UISONG"), "the song list opens");
			p.Do("click BTNHARD");
			p.Wait(0.1f);
			Assert.Equal(2, p.Count("UISONGITEM(Clone)"));
			p.Do("click BTNEASY");
			p.Wait(0.1f);
			Assert.Equal(3, p.Count("UISONGITEM(Clone)"));
			p.Do("click UISONGITEM(Clone)/CLICKEDITEM#2");
			p.Wait(1);
			Assert.False(p.Find("UISONG"), "the song list closes");
			Assert.Equal("City Nights", p.Label("SONGNAME"));
			Assert.Equal(201, (int)RoomInfo(guest)["musicid"]);

			Play.Post("roomoper", "{\"pid\":" + guest + ",\"opertype\":1,\"seat\":2}");
			p.Wait(1.5f);
			Assert.True(Shown(Plate(2), "READYSPRITE"), "the guest's ready mark shows");

			p.Do("click BTNTRY");
			p.Wait(1);
			Assert.True(p.Find("UITRY"), "the outfits open");
			Assert.False(p.Find("BTNSTART"), "the room's buttons hide meanwhile");
			p.Do("click TRY_RETURN");
			Assert.True(p.Find("BTNSTART"), "the room's buttons come back");
		}
	}

	[Fact]
	public void HostKicksAGuestThenHandsTheHostOverAndGetsReady()
	{
		using (Play p = AtHall(Advanced))
		{
			long me = PlayerManager.MainID;
			long guest = HostWithGuest(p, Advanced, Play.NewName("Guest"));
			string model = "Player" + guest + "/1(Clone)";
			// A level 10 player on seat 3, in no outfit: each plate, seat 2's remade one too, shows its
			// own seat's title, and his model shows.
			long star = Play.OtherPlayer(Play.NewName("Star"));
			Play.Server.state.ByPid(star).lv = 10;
			Play.Server.state.ByPid(star).equip = "";
			Enter(star, Advanced, me);
			p.Wait(2);
			Assert.True(p.Find("Player" + star + "/1(Clone)"), "the player in no outfit is not shown");

			p.Do("click " + model);
			Assert.True(p.Find("UIROOMINFOR"), "the player's menu opens");
			p.Do("click BTNKICKOUT");
			p.Wait(2);
			Assert.NotEqual(0, (int)RoomInfo(guest)["ret"]);
			Assert.Null(Plate(2));

			Enter(guest, Advanced, me);
			p.Wait(2);
			Assert.Equal(Internationalization.QueryLocalText(10050), Title(2));
			Assert.Equal(Internationalization.QueryLocalText(10053), Title(3));
			p.Do("click " + model);
			p.Do("click BTNRISE");
			p.Wait(2);
			Assert.Equal(guest, (long)(int)RoomInfo(me)["masterid"]);
			Assert.True(Shown(Plate(2), "HOSTSPRITE"));
			Assert.False(Shown(Plate(1), "HOSTSPRITE"));

			// Now a guest: BTNSTART gets ready, and again takes it back.
			p.Do("click BTNSTART");
			p.Wait(1.5f);
			Assert.Equal(1, (int)RoomInfo(me)["seatlist"][0]["status"]);
			Assert.Equal(Internationalization.QueryLocalText(10049), p.Label("STARTORREADY"));
			p.Do("click BTNSTART");
			p.Wait(1.5f);
			Assert.Equal(0, (int)RoomInfo(me)["seatlist"][0]["status"]);
		}
	}

	[Fact]
	public void HostStartsTheMatchBothDanceAndComeBackToTheRoom()
	{
		using (Play p = AtHall(Practice))
		{
			long guest = HostWithGuest(p, Practice, Play.NewName("Guest"), "Match");
			// A guest not ready: the start is refused.
			p.Do("click BTNSTART");
			p.Wait(2);
			Assert.True(p.Find("UIROOM"), "the match started with a guest not ready");
			Play.Post("roomoper", "{\"pid\":" + guest + ",\"opertype\":1,\"seat\":2}");
			p.Do("click BTNSTART");
			p.Wait(3);
			Assert.True(p.Find("Game"), "the host did not go to the dance");
			Assert.Equal(2, GameSupport.GetPlayerManager().PlayerList.Count);
			JsonData fight = Play.Post("openroomfight", "{\"pid\":" + guest + "}");
			Assert.Equal(0, (int)fight["ret"]);
			Assert.Equal(2, fight["list"].Count);

			p.WaitFor("UIEnd(Clone)", 60);
			p.Wait(2.5f);
			Assert.Equal(2, p.Count("RANKNUM"));
			p.Do("click BTNRETURN");
			p.Wait(3);
			Assert.True(p.Find("UIROOM"), "back in the room");
			Assert.Equal("Match", p.Label("ROOMNAME"));
		}
	}
}
