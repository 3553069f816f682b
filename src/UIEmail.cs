/*
 * Shows the main player's list of power gifts and lets them accept all of them at once. Awake
 * requests the list, and the reply handler only stores it and raises updateFlag. The next Update
 * then rebuilds the item rows under EMAIL_LIST. Accepting sends one request; on success it writes
 * the new power to the player, the menu and the POWERTIME label, then empties the rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIEmail : MonoBehaviour
{
	const string EMAIL_LIST = "EMAIL_LIST";
	const string EMAIL_ACCEPT = "EMAIL_ACCEPT";
	const string EMAIL_CLOSE = "EMAIL_CLOSE";

	List<SPower> list;
	bool updateFlag = false;
	GameObject goList;
	
	// Use this for initialization
	void Awake()
	{
		goList = GameObject.Find(EMAIL_LIST);
		// Awake throws here when no active object named EMAIL_LIST is in the scene.
		if (!goList)
			throw new System.NullReferenceException();
		
		GameSupport.RegisterClickedEvent(EMAIL_ACCEPT, OnAccept);
		GameSupport.RegisterClickedEvent(EMAIL_CLOSE, OnClose);
		
		Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
		if (pkPlayer)
			GameSupport.GetHttpSession().GetPowerList(pkPlayer.ID, OnGetPowerList);
	}
	
	void Start()
	{		
		UIServerMsg.serverMsg.OnGetMessage();	
	}
	
	// Update is called once per frame
	void Update()
	{
		if (updateFlag)
		{
			updateFlag = false;			
			// Rows from an earlier list are removed before the new list is drawn, one row per
			// returned entry.
			while (goList.transform.childCount > 0)
				NGUITools.Destroy(goList.transform.GetChild(0).gameObject);	
			
			if (list.Count > 0)
			{
				GameObject itemPref = Resources.Load("UIEmailItem") as GameObject;
				GameObject item;
				foreach (var tmp in list)
				{
					item = NGUITools.AddChild(goList, itemPref);
					UIEmailItem compent = item.AddComponent<UIEmailItem>();
					if (!compent)
						throw new System.ArgumentNullException();
					
					compent.Spower = tmp;;
				}
			}			
		}
	}
	
	void OnGetPowerList(string msg)
	{
		SCNetPowerList po = HttpProtocl.ConvertObject<SCNetPowerList>(msg);
		if (po.ret == 0)
		{
			list = po.list;
			updateFlag = true;
		}
	}
	
	void OnAccept(GameObject goSend)
	{
		Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
		if (pkPlayer)
			GameSupport.GetHttpSession().AcceptPowerAll(pkPlayer.ID, OnAceptAllPower);		
		
	}
	
	void OnAceptAllPower(string msg)
	{
		SCNetPower power = HttpProtocl.ConvertObject<SCNetPower>(msg);
		if(power.ret == 0)
		{
			Player pkPlayer = GameSupport.GetPlayerManager().GetMain();
			pkPlayer.Power = power.power;
			Menu.GetMenuSystem().SetPower(pkPlayer.Power);
			
			GameObject goPower = GameObject.Find("POWERTIME");
			if (goPower)
			{
				var compent = goPower.GetComponent<UIPowerLabel>();
				// Only power above 6 counts as extra. A power of 10 gives 4, while 3 gives 0
				// through the Max.
				compent.ExtroPower = Mathf.Max(pkPlayer.Power - 6, 0);
			}
			
			while (goList.transform.childCount > 0)
                NGUITools.Destroy(goList.transform.GetChild(0).gameObject);
		}
	}
	
	void OnClose(GameObject goSend)
	{
		Menu.GetMenuSystem().Hide("UIEMAIL");
	}
}
