/*
 * Routes the main menu's five buttons to their panels through the menu system. The TRY button
 * first loads the player's bag from the server and copies its items into the player's EquipList.
 * Only then does it show UITRY.
 */
using UnityEngine;
using System;

public class UIMenu : MonoBehaviour
{
    public const string GO_BATTLE = "BATTLE";
    public const string GO_SELECT = "SELECT";
    public const string GO_SHOP = "SHOP";
	public const string GO_TRY = "TRY";
	public const string GO_HALL = "HALL";

    void Awake()
    {
        GameSupport.RegisterClickedEvent(GO_BATTLE, OnBattle);
        GameSupport.RegisterClickedEvent(GO_SELECT, OnSelect);
        GameSupport.RegisterClickedEvent(GO_SHOP, OnShop);
        GameSupport.RegisterClickedEvent(GO_TRY, OnTry);
		GameSupport.RegisterClickedEvent(GO_HALL, OnHall);
    }

    void OnBattle(GameObject goUI)
    {
        Menu ms = Menu.GetMenuSystem();
        if (ms)
        {
            ms.Show("UIBATTLE", true);
        }
    }
    void OnSelect(GameObject goUI)
    {
        Menu ms = Menu.GetMenuSystem();
        if (ms)
        {
            ms.Show("UIMUSIC", true);
        }
    }
    void OnShop(GameObject goUI)
    {
		Menu.GetMenuSystem().Show("UISHOP", true);
    }
	void OnTry(GameObject goUI)
	{
		HttpSession session = GameSupport.GetHttpSession();
		// Throws when there is no HTTP session. A missing main player just sends nothing.
		if (!session)
            throw new System.NullReferenceException();
		
		Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
        if (pkPlayer)
		    session.GetBag(pkPlayer.ID, OnBagResult);	
	}
	
	void OnHall(GameObject goUI)
	{
		Menu.GetMenuSystem().Show("UIGAMEHALL", true);		
	}
	
	
	void OnBagResult(string msg)
	{
		SCNetGetBag bag = HttpProtocl.ConvertObject<SCNetGetBag>(msg);
		if (bag.ret == 0)
		{
			Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
			if (!pkPlayer)
				throw new System.NullReferenceException();
			
			// The list is cleared before the copy, so the server's bag replaces the old items
			// instead of adding to them.
			pkPlayer.EquipList.Clear();
			foreach (var tmp in bag.list)
			{
				pkPlayer.EquipList.Add(tmp);
			}
			Menu.GetMenuSystem().Show("UITRY", true);			
		}
	}
}
