using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the players of the session, keyed by player id, on the PlayerMgr object. PlayerMgr and
/// every player object are kept through scene loads, because players added at login, in a match
/// or in a room are used by the scenes that follow.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	private Dictionary<long, GameObject> dPlayer = new Dictionary<long, GameObject>();

	/// <summary>
	/// Id of the player this device plays; 0 while nobody is logged in. It is set after AddPlayer,
	/// so nothing here depends on it while a player is added.
	/// </summary>
	public static long MainID
	{
		get;
		set;
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The value of each entry carries the Player component.
	/// </summary>
	public Dictionary<long, GameObject> PlayerList
	{
		get{ return dPlayer; }
	}

	/// <summary>
	/// null when the main player has not been added or has been destroyed.
	/// </summary>
	public Player GetMain()
	{
		return GetPlayer(MainID);
	}

	/// <summary>
	/// null for an unknown id.
	/// </summary>
	public Player GetPlayer(long nID)
	{
		GameObject go;
		if (dPlayer.TryGetValue(nID, out go) && go)
		{
			return go.GetComponent<Player>();
		}

		return null;
	}

	public bool IsMain(long nID)
	{
		return nID == MainID;
	}

	/// <summary>
	/// True while the id is held and its object is alive.
	/// </summary>
	public bool Exsit(long nID)
	{
		return GetPlayer(nID);
	}

	/// <summary>
	/// Adding an id that is already held keeps its object and only refreshes sex, nick and level,
	/// so a list that repeats a player (for example the main one) is harmless.
	/// </summary>
	public Player AddPlayer(long nID, byte nSex, string szNick, short nLev)
	{
		Player player = GetPlayer(nID);
		if (!player)
		{
			GameObject go = new GameObject("Player" + nID.ToString());
			DontDestroyOnLoad(go);
			player = go.AddComponent<Player>();
			dPlayer[nID] = go;
		}

		player.ID = nID;
		player.Sex = nSex;
		player.Nick = szNick;
		player.Lev = nLev;
		return player;
	}

	/// <summary>
	/// A computer opponent for a single match. Robot ids are negative (-1 for index 0, -2 for index
	/// 1 ...), so they never meet a real player id, which the server counts from 1. A robot takes
	/// the main player's sex, because the caller dresses it in that sex's default outfit.
	/// </summary>
	public Player AddRobot(int nIndex, string szNick, short nLev)
	{
		return AddPlayer(-(nIndex + 1), GetMain().Sex, szNick, nLev);
	}

	/// <summary>
	/// Removing an unknown id does nothing.
	/// </summary>
	public void Remove(long nID)
	{
		GameObject go;
		if (dPlayer.TryGetValue(nID, out go))
		{
			dPlayer.Remove(nID);
			if (go)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
	}

	/// <summary>
	/// Destroys the players of a match or room. false keeps the main player, true removes it too.
	/// </summary>
	public void Destroy(bool bWithMain)
	{
		List<long> aryID = new List<long>(dPlayer.Keys);
		foreach (long nID in aryID)
		{
			if (bWithMain || !IsMain(nID))
			{
				Remove(nID);
			}
		}
	}

	/// <summary>
	/// Drops every player, the main one included (logout, a lost connection).
	/// </summary>
	public void DestroyAll()
	{
		Destroy(true);
	}
}
