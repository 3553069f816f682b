/*
 * Runs the battle search screen, where a device shake or the wave button asks the server for a
 * quick match. A successful reply adds the listed opponents and enters a multiplayer game. When no
 * opponent is found it falls back to a single battle against one to three robots, and any other
 * reply shows a failure message. SetSerachState keeps the status label and search animation in
 * step with each stage.
 */
using UnityEngine;
using System;

public class UIBattle : MonoBehaviour {
	private const string BATTLE_RETURN = "BATTLE_RETURN";
	private const string BATTLE_SEARCH = "BATTLE_SEARCH";
	private const string BATTLE_STATE  = "BATTLE_STATE";
	private const string BATTLE_WAVE   = "BTNWAVE";
	static private string[] msg;
    private Vector3 vStart;
    private bool bAccelerationFnish;
	
	void Awake()
	{
		// Start shows msg[0], a running search shows msg[1], a found match shows msg[2], and a failed
		// search msg[3].
		msg = new string[] { Internationalization.QueryLocalText(10043),  Internationalization.QueryLocalText(10044), Internationalization.QueryLocalText(10045),  Internationalization.QueryLocalText(10046)};
	}
	
	// Use this for initialization
	void Start () {
		try {			
			GameSupport.RegisterClickedEvent(BATTLE_RETURN, OnBattleReturn);
			GameSupport.RegisterClickedEvent(BATTLE_WAVE,   OnBattleWave);
		} catch(Exception ex) {
			Debug.LogException(ex);
		}
		
        // The acceleration at start is the baseline that the shake test in Update measures
        // against.
        vStart = Input.acceleration;
        bAccelerationFnish = false;
		SetSerachState(msg[0], false);
	}
	
	void Update()
	{
        if (false == bAccelerationFnish)
        {
                // A shake counts once the acceleration vector is more than 2.0 from the baseline.
                // For example, a jolt from (0,-1,0) to (0,1.2,0) is 2.2 and starts one search.
                if (Vector3.Distance(vStart, Input.acceleration) > 2.0f)
                {
                    bAccelerationFnish = true;
                    QuickBattle();
                }
        }
	}
	
	void SetSerachState(string text, bool bSerach)
	{
		GameObject goState = GameObject.Find(BATTLE_STATE);
		if( goState )
		{
			UILabel laState = goState.GetComponent<UILabel>();
			// A state object without a UILabel throws, while a missing state object or a missing
			// search animation is skipped.
			if(!laState)
				throw new NullReferenceException();
			laState.text = text;
		}
		
        GameObject goSerach = GameObject.Find(BATTLE_SEARCH);
        if( goSerach && goSerach.animation )
        {
			if(bSerach)
            	goSerach.animation.Play();
			else
			    goSerach.animation.Stop();
        }
	}
	
	void QuickBattle()
	{
		Player player = GameSupport.GetPlayerManager().GetMain();
		if(player)
		{
			SetSerachState(msg[1], true);
			GameSupport.GetHttpSession().QuickBattle(player.ID, OnQuickBattleResult);
		}
	}
	
	void OnQuickBattleResult(string text)
	{
		SCQuickBattle sc = HttpProtocl.ConvertObject< SCQuickBattle >(text);
		if(0 == sc.ret)
		{
			foreach(BattlePlayer bpl in sc.list)
			{
				// Each listed opponent gets both Equip and CurEquip set to bpl.equip. A null
				// player throws, carrying that opponent's name.
				Player player = GameSupport.GetPlayerManager().AddPlayer(bpl.pid, bpl.sex, bpl.name, bpl.lv);
				if(!player)
					throw new NullReferenceException(bpl.name);
				player.Equip = bpl.equip;
				player.CurEquip = bpl.equip;
			}
			
			SetSerachState(msg[2], false);
			Player main = GameSupport.GetPlayerManager().GetMain();
			if(main)
				main.MusicID = sc.musicid;
			
            Game.SingleMode = false;				
			Menu.OptType = Menu.OptUI.OptBattle;
			GameSupport.GrabChangeScene((int)LEVELS.GAME);
		}
		else if(HttpErrorCode.NOTFOUND_PLAYER == sc.ret)
		{
			Player main = GameSupport.GetPlayerManager().GetMain();
			if(main)
			{
				MusicManager manger = GameSupport.GetMusicManager();
				if(!manger)
					throw new NullReferenceException();
				GameSupport.GetHttpSession().SingleBattle(main.ID, manger.GetRandMusicID (), OnSingleBattle);
			}
		}
		else
			SetSerachState(msg[3], false);
        // This is set after any reply, so a later shake cannot start another search, but the wave
        // button still can.
        bAccelerationFnish = true;
	}
	
	void OnSingleBattle(string text)
	{
		SCNetSingleBattle sc = HttpProtocl.ConvertObject<SCNetSingleBattle>(text);
		if(0 == sc.ret)
		{
			Menu.OptType = Menu.OptUI.OptBattle;
            Game.SingleMode = true;				
			Player main = GameSupport.GetPlayerManager().GetMain();
			if(main)
			{
				main.MusicID = sc.musicid;
				
				// Random.Range with ints excludes the upper bound, so 1 to 3 robots are added,
				// each given a random value from 1 to 19.
				int amount = UnityEngine.Random.Range(1, 4);
				for(int i = 0; i < amount; i++)
				{
					Player player = GameSupport.GetPlayerManager().AddRobot(i, NameHelp.RandomName(), System.Convert.ToInt16(UnityEngine.Random.Range(1, 20)));
					if(player)
					{
						// Robots wear the default outfit for the main player's gender.
						string equip = ((int)GENDER.FEMALE == main.Sex)?  EquipManager.DefaultEquip.FEMAIL : EquipManager.DefaultEquip.MAILE;
						player.Equip = equip;
						player.CurEquip = equip;
						player.Robot = true;
					}
				}
				GameSupport.GrabChangeScene((int)LEVELS.GAME);
			}
		}
	}
	
	void OnBattleReturn(UnityEngine.GameObject goSend)
	{
		Menu.GetMenuSystem().Show("UIMENU", true);
	}
	
	void OnBattleWave(UnityEngine.GameObject goSend)
	{
        QuickBattle();
	}
}
