/*
 * Turns a click on one of five room-type buttons into an enter request and opens the hall on
 * success. The button's place in the Awake list decides the type stored in UIHallList.CurRoomType,
 * which later room requests read.
 */
using UnityEngine; 
using System.Collections.Generic;

public class UIHall : MonoBehaviour {
	
	const string HALLRETURN = "HALLRETURN";
	const string BTNADVANCED = "BTNADVANCED";
	const string BTNLOW = "BTNLOW";
	const string BTNMID = "BTNMID";
	const string BTNPRACTICE = "BTNPRACTICE";
	const string BTNSUPER = "BTNSUPER";
	const string CIRCLE = "CIRCLE";
	GameObject goCirde;
	
    List<GameObject> dMenu = new List<GameObject>();
	
	int curType;
	
    void Awake()
    {
		// The order sets the type: practice is 1, low 2, mid 3, advanced 4 and super 5.
		string[] szMenu = {BTNPRACTICE,BTNLOW, BTNMID, BTNADVANCED, BTNSUPER};		
		foreach(string menu in szMenu)
		{
	        GameObject goA = GameObject.Find(menu);
			if (!goA)
				throw new System.NullReferenceException(menu);
			
			GameSupport.RegisterClickedEvent(goA, OnMenuHall);
			dMenu.Add(goA);
		}
		
		goCirde = GameObject.Find(CIRCLE);
		if (!goCirde)
			throw new System.NullReferenceException();
    }
	
	// Use this for initialization	
	void Start ()
	{
		GameSupport.RegisterClickedEvent(HALLRETURN, OnHallReturn);
	}
	
	void OnHallReturn(GameObject goSend)
	{
		Menu.GetMenuSystem().Show("UIMENU", true);
	}
		
	void OnMenuHall(GameObject goSend)
	{
		if (goCirde)
		{	
			// All buttons stay disabled while the request is pending, so a second click cannot
			// send another one. A failed reply turns them back on.
			foreach(var tmp in dMenu)
			{
				UIButton btn = tmp.GetComponent<UIButton>();
				if (btn)
					btn.isEnabled = false;
			}
			
			for (int i = 0; i < dMenu.Count; i++)
	        {
	            // Buttons are matched by name, so each one needs a unique name.
	            if (dMenu[i].name == goSend.name)
				{
				    UIHallList.CurRoomType = i + 1;
	                GameSupport.GetHttpSession().EnterDacne(PlayerManager.MainID, UIHallList.CurRoomType , OnEnterDacneResult);
	                break;
	            }
	        }
		}
	}
	
	void OnEnterDacneResult(string text)
	{
		NetResult res = HttpProtocl.ConvertObject<NetResult>(text);
		if (res.ret == 0)
		{			
			Menu.GetMenuSystem().Show("UIHALL", true);
		}
		else
		{
			foreach(var tmp in dMenu)
			{
				UIButton btn = tmp.GetComponent<UIButton>();
				if (btn)
					btn.isEnabled = true;
			}
		}
	}
}
