/*
 * Runs the loading scene between levels. The static CurSceneID picks a callback that queues the
 * assets the target scene needs, and then the resource manager starts downloading. Update switches
 * to that level once the manager reports it is finished. The callbacks share the resource
 * manager's queue and the manager singletons from GameSupport, and the menu and game callbacks
 * read players' '|'-separated equipment ids against the equip, effect and music tables. A scene ID
 * with no entry, or the empty friend and room callbacks, queues nothing but still starts the load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Loading : MonoBehaviour
{
	// Member Data
	private delegate void SRCallback();
	/// <summary>
	/// Queue-filling callbacks keyed by LEVELS values cast to int; Awake fills it so Start can look
	/// up CurSceneID.
	/// </summary>
	private Dictionary<int, SRCallback> dCB = new Dictionary<int, SRCallback>();

	public static int CurSceneID
	{
		get; set;
	}

	private void Awake()
	{
		dCB.Add((int)LEVELS.UPDATE, OnUpdateAddResourceCallback);
		dCB.Add((int)LEVELS.LOGIN, OnLoginAddResourceCallback);
		dCB.Add((int)LEVELS.GENERATE, OnGenerateAddResourceCallback);
		dCB.Add((int)LEVELS.MENU, OnMenuAddResourceCallback);
		dCB.Add((int)LEVELS.GAME, OnGameAddResourceCallback);
		dCB.Add((int)LEVELS.FRIEND, OnFriendAddResourceCallback);
		dCB.Add((int)LEVELS.ROOM, OnRoomAddResourceCallback);
	}

	private void Start()
	{
		// An exception from a callback or a missing manager is logged only as a warning; if it
		// comes before StartLoad, loading does not begin and Update keeps waiting.
		try {
			// Callback handler
			if(dCB.ContainsKey(CurSceneID)) {
				// The callback runs before StartLoad so that everything it queues is part of this
				// load.
				dCB[CurSceneID]();
			}

			// Start download
			ResourceManager resManager = GameSupport.GetResourceManager();
			if(!resManager)
				throw new System.NullReferenceException();
			resManager.StartLoad();
		}
		catch(System.Exception ex) {
			Debug.LogWarning(ex);
		}
	}

	private void Update()
	{
		// The finish check runs on even frames only; once finished, LoadLevel is called on each
		// such frame until the scene changes.
		if(Time.frameCount%2 == 0) {
			ResourceManager resManager = GameSupport.GetResourceManager();
			if(resManager && resManager.IsFnish()) {
				Application.LoadLevel(CurSceneID);
			}
		}
	}

	void OnUpdateAddResourceCallback()
	{
		// The update, login and generate scenes all unload assets and then queue the same four
		// config files, each at version 0.
		GameSupport.GetResourceManager().UnloadAsset(true);
		
		// Config file
		string[] localPath = {
			"Name", "Equip", "Music", "Effect"
		};
		foreach(string path in localPath) {
			GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetConfigURL(path), 0);
		}
	}

	void OnLoginAddResourceCallback()
	{
		OnUpdateAddResourceCallback();
	}

	void OnGenerateAddResourceCallback()
	{
		OnUpdateAddResourceCallback();
	}

	void OnMenuAddResourceCallback()
	{
		try {
			// The equip, effect and music tables are parsed here, before UnloadAsset, from assets
			// loaded earlier; each is skipped if its manager is missing, but a missing player
			// manager ends the whole callback through the catch.
			EquipManager em = GameSupport.GetEquipManager();
			if(em) {
				em.Parse();
			}

			EffectManager efm = GameSupport.GetEffectManager();
			if(efm) {
				efm.Parse();
			}
			
			PlayerManager pm = GameSupport.GetPlayerManager();
			if(!pm) 
				throw new System.NullReferenceException();

			MusicManager mm = GameSupport.GetMusicManager();
			if(mm) {
				mm.Parse();
			}
			
			NameHelp.ParseName();
			GameSupport.GetResourceManager().UnloadAsset(true);

			// User
			Player player = pm.GetMain();
			if(player) {
				// Role action
				GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetActionURL(player.Sex == (int)GENDER.FEMALE ? "NvStand" : "NanStand"), 0);

				// User equipment
				string[] equlist = player.Equip.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
				// Empty entries were dropped by the split, so "12||15|" yields 12 and 15;
				// Convert.ToInt32 throws on a non-number, which ends the callback through the
				// catch.
				foreach(string equid in equlist) {
					var equipItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(equid));
					GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEquipURL(equipItem.Name), equipItem.Version);
					// A suit is itself a '|' list of equip ids whose assets are queued too, each
					// at its own version.
					if(equipItem.Suit.Length > 0) {
						string[] suitList = equipItem.Suit.Split(new char[]{'|'});
						foreach(string suitid in suitList) {
							var suitItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(suitid));
							GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEquipURL(suitItem.Name), suitItem.Version);
						}
					}
				}

				// Default role
				string defEquip = (player.Sex == (int)GENDER.FEMALE) ? EquipManager.DefaultEquip.FEMAIL : EquipManager.DefaultEquip.MAILE;
				// The default outfit for the player's sex, a '|' list from
				// EquipManager.DefaultEquip, is queued in addition to the worn equipment.
				string[] defEqupAry = defEquip.Split(new char[]{'|'});
				foreach(string equid in defEqupAry) {
					var equipItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(equid));
					GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEquipURL(equipItem.Name), equipItem.Version);
				}

				// The skeleton URL is keyed by the sex number as text, for example "1".
				GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetSkeletonURL(player.Sex.ToString()), 0);
			}
		}
		catch(System.Exception ex) {
			Debug.LogException(ex);
		}
	}

	void OnGameAddResourceCallback()
	{
		try {
			// The game callback unloads first, then queues the main player's music assets and
			// every listed player's model assets.
			GameSupport.GetResourceManager().UnloadAsset(true);
			
			PlayerManager pm = GameSupport.GetPlayerManager();
			if(!pm) 
				throw new System.NullReferenceException();

			// Self equip
			Player player = pm.GetMain();
			if(player) {
				// Reset
				player.ResetPlayerModle();

				// Music
				MusicItem musicItem = GameSupport.GetMusicManager().Query(player.MusicID);

				// Only reached when a main player exists; a missing manager here ends the
				// callback.
				ResourceManager rMgr = GameSupport.GetResourceManager();
				if(!rMgr) 
					throw new System.NullReferenceException();

				// The music's config, action and music assets are all queued at the music's
				// version; the action and music URLs share the same Action name.
				rMgr.AddToLoadQueue(WUrl.GetConfigURL(musicItem.Name), musicItem.Version);
				rMgr.AddToLoadQueue(WUrl.GetActionURL(musicItem.Action), musicItem.Version);
				rMgr.AddToLoadQueue(WUrl.GetMusicsURL(musicItem.Action), musicItem.Version);
			}

			// Opponet equip
			foreach(KeyValuePair<Int64, GameObject> kv in pm.PlayerList) {
				// Each PlayerList entry with a Player gets its equipment, suits, skeleton and
				// stand action queued, in the same way as the menu callback.
				Player equipPlayer = pm.GetPlayer(kv.Key);
				if(equipPlayer) {
					string[] arrId = equipPlayer.Equip.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
					foreach(string equid in arrId) {
						var equipItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(equid));
						GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEquipURL(equipItem.Name), equipItem.Version);
						
						// Suit
						if(equipItem.Suit.Length > 0) {
							string[] suitList = equipItem.Suit.Split(new char[]{'|'});
							foreach(string suitid in suitList) {
								var suitItem = GameSupport.GetEquipManager().Query(Convert.ToInt32(suitid));
								GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEquipURL(suitItem.Name), suitItem.Version);
							}
						}
					}

					// Opponet model
					GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetSkeletonURL(equipPlayer.Sex.ToString()), 0);
					GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetActionURL(equipPlayer.Sex == (int)GENDER.FEMALE ? "NvStand" : "NanStand"), 0);
				}
			}

			// The "lose" action is queued in every case, even with no main player.
			GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetActionURL("lose"), 0);

			// Effect
			EffectManager efm = GameSupport.GetEffectManager();
			if(efm) {
				// Only effects whose id is in this list are queued; the nested loop compares each
				// EffectList key with every listed id.
				int[] localAry = {
					(int)EFFNAME.DAODAN,
					(int)EFFNAME.DINGGUANG,
					(int)EFFNAME.GUANGQIU,
					(int)EFFNAME.GUANGQIU2,
					(int)EFFNAME.HUOSHANYAN1,
					(int)EFFNAME.HUOSHANYAN2,
					(int)EFFNAME.KUAIXUE,
					(int)EFFNAME.KUAIXUE2,
					(int)EFFNAME.QIBAOHUAHUAN,
					(int)EFFNAME.QIBAOLIUGUANG,
					(int)EFFNAME.QIJIEBANANZHA,
					(int)EFFNAME.SHIYAN,
					(int)EFFNAME.SPELLER,
					(int)EFFNAME.XIUKONGRAOLIUQIU,
					(int)EFFNAME.ZHONGGUANG1,
					(int)EFFNAME.ZHONGGUANG2,
					(int)EFFNAME.ZIGUAN
				};
				foreach(var kv in efm.EffectList) {
					foreach(int val in localAry) {
						if(val == kv.Key) {
							GameSupport.GetResourceManager().AddToLoadQueue(WUrl.GetEffectURL(kv.Value.Name), kv.Value.Version);
						}
					}
				}
			}

			// This unload passes false, unlike the true passed before queueing.
			GameSupport.GetResourceManager().UnloadAsset(false);
		}
		catch(System.Exception ex) {
			Debug.LogException(ex);
		}
	}

	void OnFriendAddResourceCallback()
	{
	}

	void OnRoomAddResourceCallback()
	{
	}
}
