using UnityEngine;
using Xunit;

/// <summary>Issue 4: the start and the login jobs, driven by the player's commands, each on a fresh server.</summary>
public class LoginTests : OwnServer
{
	/// <summary>
	/// An empty reply from Do means the UID click went through; with no saved account it must open
	/// character creation, and RANDOM must fill the name field before JOIN. The caller checks where
	/// the 3 s wait ended up.
	/// </summary>
	static void NewCharacter(Play p, string sex)
	{
		Assert.Equal("", p.Do("click UID"));
		p.Wait(3);
		Assert.True(p.Find("JOIN"), "character creation did not open");
		p.Do("click " + sex);
		p.Do("click RANDOM");
		Assert.NotEqual("", p.Find("INPUT").GetComponent<UIInput>().text);
		p.Do("click JOIN");
		p.Wait(3);
	}

	[Fact]
	public void DeviceLoginCreatesCharacterAndSecondStartKeepsAccount()
	{
		string data, name;
		using (Play p = new Play())
		{
			Assert.True(p.Find("UID"), "login screen did not open");
			NewCharacter(p, "MALE");
			Assert.True(p.Find("Menu"), "menu did not open");
			Player main = GameSupport.GetPlayerManager().GetMain();
			// MALE is stored as Sex 1.
			Assert.Equal(1, main.Sex);
			name = main.Nick;
			Assert.Contains(name, p.Label("PLAYERNAME"));
			data = p.DataPath;
		}
		// The first start saved the device account in its data folder, so starting again from that
		// folder must skip creation and reach the menu with the same nick.
		using (Play p = new Play(data))
		{
			p.Do("click UID");
			p.Wait(3);
			Assert.True(p.Find("Menu"), "a player with a character goes straight to the menu");
			Assert.Equal(name, GameSupport.GetPlayerManager().GetMain().Nick);
		}
	}

	[Fact]
	public void EmptyNameDoesNotCreateCharacter()
	{
		using (Play p = new Play())
		{
			p.Do("click UID");
			p.Wait(3);
			// With an empty name, JOIN must send no createchar request, open no box, and leave the
			// creation panel in place.
			p.Do("type INPUT ");
			string log = Play.Log(() =>
			{
				p.Do("click JOIN");
				p.Wait(2);
			});
			Assert.DoesNotContain("/createchar", log);
			Assert.Equal("", p.Pending());
			Assert.True(p.Find("JOIN"));
		}
	}

	[Fact]
	public void RegisterThenLogInWithPassword()
	{
		string user = "u" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
		using (Play p = new Play())
		{
			// Each submit trips one field check in turn, each with its own alert: no name, then a
			// name with no password, then passwords that differ. Only then does a valid submit go
			// out.
			p.Do("click Login_reg");
			p.Do("click Regist_submit");
			Assert.Equal(Internationalization.QueryLocalText(10003), p.Pending());
			p.Do("yes");
			p.Do("type Regist_username " + user);
			p.Do("click Regist_submit");
			Assert.Equal(Internationalization.QueryLocalText(10004), p.Pending());
			p.Do("yes");
			p.Do("type Regist_pwd secret");
			p.Do("type Regist_pwd2 other");
			p.Do("click Regist_submit");
			Assert.Equal(Internationalization.QueryLocalText(10005), p.Pending());
			p.Do("yes");
			p.Do("type Regist_pwd2 secret");
			string log = Play.Log(() =>
			{
				p.Do("click Regist_submit");
				p.Wait(1);
			});
			// The request is logged, its password hidden.
			Assert.Contains("/registeraccount json:", log);
			Assert.DoesNotContain("secret", log);
			Assert.Equal(Internationalization.QueryLocalText(10006), p.Pending());
			p.Do("yes");
			Assert.False(p.Find("Regist_submit"), "the panel closes after registering");
		}
		using (Play p = new Play())
		{
			// The same name again is taken.
			p.Do("click Login_reg");
			p.Do("type Regist_username " + user);
			p.Do("type Regist_pwd secret");
			p.Do("type Regist_pwd2 secret");
			p.Do("click Regist_submit");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(2), p.Pending());
			p.Do("yes");
			Assert.True(p.Find("Regist_submit"), "the panel stays open");
		}
		using (Play p = new Play())
		{
			p.Do("type Account " + user);
			// A wrong password gets text 1 and stays on the screen; the right one logs on, and
			// with no character yet on the account it goes on to creation.
			p.Do("type Login_pwd wrong");
			p.Do("click Login_submit");
			p.Wait(1);
			Assert.Equal(Internationalization.QueryLocalText(1), p.Pending());
			p.Do("yes");
			p.Wait(1);
			Assert.True(p.Find("Login_submit"), "a wrong password stays on the login screen");
			p.Do("type Login_pwd secret");
			string log = Play.Log(() =>
			{
				p.Do("click Login_submit");
				p.Wait(3);
			});
			Assert.Contains("/logon json:", log);
			Assert.DoesNotContain("secret", log);
			Assert.True(p.Find("JOIN"), "a new account goes on to character creation");
		}
	}

	[Fact]
	public void EmptyLoginFieldsAlertAndSendNothing()
	{
		using (Play p = new Play())
		{
			p.Do("click Login_submit");
			Assert.Equal(Internationalization.QueryLocalText(10001), p.Pending());
			p.Do("yes");
			p.Do("type Account someone");
			p.Do("click Login_submit");
			Assert.Equal(Internationalization.QueryLocalText(10002), p.Pending());
			p.Do("yes");
			// Neither submit sends a logon, so AccountID keeps its starting value of 0.
			Assert.Equal(0, GameSupport.GetHttpSession().AccountID);
		}
	}

	[Fact]
	public void WebSignInLogsIn()
	{
		using (Play p = new Play())
		{
			// The page address is read back through Pending. The web command then hands the game a
			// user and key joined by |, and the logon must set a nonzero AccountID.
			p.Do("click ACCOUNT");
			Assert.Contains("login", p.Pending());
			Assert.StartsWith("https://", p.Pending());
			string log = Play.Log(() =>
			{
				p.Do("web webuser" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "|webkey1");
				p.Wait(3);
			});
			// The request is logged, its key hidden.
			Assert.Contains("/vietnamlogin json:", log);
			Assert.DoesNotContain("webkey1", log);
			Assert.True(p.Find("JOIN"), "web sign-in goes on to character creation");
			Assert.NotEqual(0, GameSupport.GetHttpSession().AccountID);
		}
	}

	[Fact]
	public void LostServerShowsDisconnectedAndGoesBackToLogin()
	{
		using (Play p = new Play())
		{
			NewCharacter(p, "FEMALE");
			Assert.True(p.Find("Menu"));
			// Only this test's own server is stopped; after the box is answered with yes, the game
			// must return to the UID screen.
			server.Stop();
			// The menu's message poll is the next request.
			p.Wait(11);
			Assert.StartsWith("Disconnected", p.Pending());
			p.Do("yes");
			p.Wait(3);
			Assert.True(p.Find("UID"), "back at the login screen");
		}
	}
}
