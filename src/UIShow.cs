/*
 * Builds one score row per PlayerList entry: Awake adds a UIShowItem prefab under SHOULIST for
 * each, labels it with the player's Nick and keys it by player id. Both Invalidate overloads later
 * set scores through that id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIShow : MonoBehaviour
{
	private const string SHOULIST = "SHOULIST";
	private Dictionary<Int64, GameObject> dChildReg = new Dictionary<Int64, GameObject>();

	void Awake()
	{
		PlayerManager pm = GameSupport.GetPlayerManager();
		if(!pm) 
			throw new System.NullReferenceException();

		GameObject goPlayerList = GameObject.Find(SHOULIST);
		if(!goPlayerList) 
			throw new System.NullReferenceException();

		// Resources.Load returns null for a missing prefab, which aborts Awake.
		GameObject goShow = Resources.Load("UIShowItem", typeof(GameObject)) as GameObject;
		if(!goShow)
			throw new System.NullReferenceException();
	
		foreach(var kv in pm.PlayerList) {
			// Create player
			GameObject go = NGUITools.AddChild(goPlayerList.gameObject, goShow);
			if(go) {
				// Add comp
				UIShowItem uiShowItem = go.AddComponent<UIShowItem>();
				if(uiShowItem) {
					Player player = kv.Value.GetComponent<Player>();
					if(player) {
						uiShowItem.Name = player.Nick;
					}
				}

				// The row is registered even without a Player component, so scores can still reach
				// it.
				dChildReg.Add(kv.Key, go);
			}
		}

		// Final
		UIGrid uiGrid = goPlayerList.GetComponent<UIGrid>();
		if(uiGrid) {
			// The grid is repositioned once, after all rows are added.
			uiGrid.Reposition();
		}
	}

	public void Invalidate(List<OpponetResultItem> itemList)
	{
		foreach(var val in itemList) {
			// Ids that have no row are skipped.
			if(dChildReg.ContainsKey(val.pid)) {
				UIShowItem uiShowItem = dChildReg[val.pid].GetComponent<UIShowItem>();
				if(uiShowItem) {
					uiShowItem.Score = val.score;
				}
			}
		}
	}

	public void Invalidate(Int64 nID, int nScore)
	{
		if(dChildReg.ContainsKey(nID)) {
			UIShowItem uiShowItem = dChildReg[nID].GetComponent<UIShowItem>();
			if(uiShowItem) {
				uiShowItem.Score = nScore;
			}
		}
	}
}
