/*
 * Runs the login scene. Awake caps the frame rate at 60, clears chat lists and stored sound rows,
 * and reads the saved account; Start wires the ACCOUNT and UID buttons and destroys any loaded
 * players. A UID login sends the saved account, or a new GUID, as the id. OnLogonResult, which the
 * username login panel also uses as its callback, stores the session ids and requests the player
 * list. OnPlayerList then moves to the menu with the first player, or to character creation when
 * there is none.
 */
using UnityEngine;
using System;

public class Login : MonoBehaviour
{
    // Member Data
    private string account;
    /// <summary>
    /// Page the ACCOUNT button opens in a web view.
    /// </summary>
    public static string loginUrl = "https://game.example/mobile/login";

    private void Awake()
    {
        // Default frame
        Application.targetFrameRate = 60;

        // Init player data
        InitPlayerData();

        // Account
        account = PlayerPrefsManager.Account;
    }

    private void Start()
    {
        GameSupport.RegisterClickedEvent("ACCOUNT", OnAccount);

        GameObject go = GameObject.Find("UID");
        if(go) {
            GameSupport.RegisterClickedEvent(go, OnUID);
        }

        try {
            PlayerManager pm = GameSupport.GetPlayerManager();
            if(pm) pm.DestroyAll();
        }
        catch(Exception ex) {
            // A failure is shown in a prompt with its stack trace rather than logged.
            Prompt.YesBox(SystemErrorCode.InternalError, ex.Message + "\n" + ex.StackTrace);
        }
    }

    private void OnAccount(GameObject goSend)
    {
        PlatformUtils.showMiniWebView(loginUrl);
    }

	private void LoginByVietnam(string userkey)
	{
		// The key must have at least two '|' parts, and only the first two are passed on; fewer
		// parts throw an index error.
		string[] szParts = userkey.Split(new char[]{'|'});
		HttpSession.mSession.LoginByVietnam(szParts[0], szParts[1], OnLogonResult);
	}

	private void OnUID(GameObject goSend)
    {
        // Check account
        if(account.Length == 0) {
            // A fresh GUID becomes the account, and it is saved only after a successful logon.
            account = System.Guid.NewGuid().ToString();
        }

        HttpSession localSession = GameSupport.GetHttpSession();
        if(!localSession) 
            throw new System.NullReferenceException();

        // A UID login sends empty username and password fields.
        localSession.Login(account, string.Empty, string.Empty, (int)LOGINTYPE.UID, OnLogonResult);
    }

	public void OnLogonResult(string text)
    {
		var message = HttpProtocl.ConvertObject<SCNetLogon>(text);
        // A nonzero ret is ignored, so nothing is saved and the scene stays.
        if(message.ret == 0) {
            
            // Save uid
            PlayerPrefsManager.Account = account;

            // Set http session
            HttpSession localSession = GameSupport.GetHttpSession();
            if(!localSession) 
                throw new System.NullReferenceException();

            localSession.AccountID = message.accountid;
            localSession.Username = message.username;

            // Player
            localSession.GetPlayerList(OnPlayerList);
        }
    }
    
    private void OnPlayerList(string text)
    {
        var message = HttpProtocl.ConvertObject<SCNetGetPlayerList>(text);
        if(message.ret == 0) {
            // Only the first player is used; an empty list means the account has no character yet.
            if(message.list.Count > 0) {
                // Create player
                var player = GameSupport.GetPlayerManager().AddPlayer(
                    message.list[0].playerid,
                    message.list[0].sex,
                    message.list[0].name,
                    message.list[0].lv
                );
                if(!player) 
                    throw new System.NullReferenceException();

                // Equip
                PlayerManager.MainID = message.list[0].playerid;
                player.Equip = message.list[0].equip;
                player.Power = message.list[0].power;
                player.CurEquip = message.list[0].equip;
                player.Money = message.list[0].money;
                player.Gold = message.list[0].gold;
                player.Vip = message.list[0].vip;
                player.Charm = message.list[0].loveliness;
                player.Lev = message.list[0].lv;
                player.idiograph = message.list[0].idiograph;
                player.Winbattle = message.list[0].winbattle;
                player.Head = message.list[0].head;
                player.SmallBugle = message.list[0].sbugle;
                player.BigBugle = message.list[0].bugle;

                // Change to menu scene , only instruct
                GameSupport.GrabChangeScene((int)LEVELS.MENU);
            }
            else {
                // Create player , only instruct
                GameSupport.GrabChangeScene((int)LEVELS.GENERATE);
            }
        }
    }

	private void InitPlayerData()
	{
		// clear chat 
		ChatContents.cChat.Chats.Clear();
		ChatContents.cChat.P2AllChats.Clear();
		// delete old data
		DbSound db = new DbSound();
		// Deletes all stored sound rows, then closes the connection the DbSound instance uses.
		db.DeleteAllSound();
		db.CloseSqlConnection();
	}
}
