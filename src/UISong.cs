/*
 * Builds one song row per music entry of the chosen difficulty, excluding the tutorial, under the
 * SONGLIST grid. The first difficulty comes from PlayerPrefsManager.MusicDiff. Each difficulty
 * button then disables itself, enables the other two and rebuilds the rows through Invalidate,
 * which clears dItem and calls InitMusicList again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Song picker for a room. It lists the songs of one difficulty, and the difficulty buttons build
/// the rows again for their own songs.
/// </summary>
public class UISong : MonoBehaviour
{
	
	private Dictionary<int,GameObject> 	dItem = new Dictionary<int, GameObject> ();
	/// <summary>
	/// The three difficulty buttons, found by name in Start and keyed by that name.
	/// </summary>
	private Dictionary<string,GameObject> dButton = new Dictionary<string, GameObject>();
	
	#region 绑定事件
	private const string SONGLIST = "SONGLIST";
	private const string BTNEASY = "BTNEASY";
	private const string BTNHARD = "BTNHARD";
	private const string BTNNORMAL = "BTNNORMAL";
	#endregion
	
	/// <summary>
	/// These values are compared with each music entry's Diff.
	/// </summary>
	private const int EASY = 0;
	private const int NORMAL = 1;
	private const int HARD = 2;
	
	private void Awake ()
	{
		GameSupport.RegisterClickedEvent (BTNEASY, 		OnSongEasy);
		GameSupport.RegisterClickedEvent (BTNHARD, 		OnSongHard);
		GameSupport.RegisterClickedEvent (BTNNORMAL, 	OnSongNormal);
	}
	
	private void Start ()
	{
		string[] aryName = {
			BTNEASY,
			BTNNORMAL,
			BTNHARD
		};
		foreach (string szName in aryName) {
			dButton.Add(szName,GameObject.Find(szName));
		}
		InitMusicList (PlayerPrefsManager.MusicDiff);
	}
	
	private void InitMusicList (int nDiff)
	{
		// The row prefab comes from Resources; without it no rows can be built, so this throws.
		GameObject goItem = Resources.Load ("UISONGITEM", typeof(GameObject)) as GameObject;
		if (!goItem) {
			throw new System.NullReferenceException ();
		}
		
		MusicManager mm = GameSupport.GetMusicManager ();
		// Without a music manager no rows are built and the grid is not repositioned.
		if (mm) {
			GameObject goSongList = GameObject.Find (SONGLIST);
			if (!goSongList) {
				throw new System.NullReferenceException ();
			}
			
			foreach (KeyValuePair<int,MusicItem> item in mm.MusicList) {
				if (item.Value.Diff == nDiff && item.Value.ID != MusicManager.TUTORIAL) {
					GameObject goChild = NGUITools.AddChild (goSongList, goItem);
					if (goChild) {
						UISongItem uis = goChild.AddComponent<UISongItem> ();
						if (uis) {
							uis.Name = item.Value.Text;
							uis.ID	=	item.Value.ID;
							uis.Icon = item.Value.Icon;
							uis.Lev	 = item.Value.Lev;
						}
						// Keyed by the music list key, so Invalidate can find and destroy every
						// row added here.
						dItem.Add (item.Key, goChild);
					}
				}
			}
			
			UIGrid uig = goSongList.GetComponent<UIGrid> ();
			if (uig) {
				// Repositioning lays the new rows out in the grid.
				uig.Reposition ();
			}
		}
	}
	
	/// <summary>
	/// The old rows go and the rows are built again for nDiff, which may have more or fewer songs;
	/// then the i-th matching song is written into child i.
	/// </summary>
	private void Invalidate (int nDiff)
	{
		MusicManager mm = GameSupport.GetMusicManager ();
		if (mm) {
			GameObject goSongList = GameObject.Find (SONGLIST);
			if (!goSongList) {
				throw new System.NullReferenceException ();
			}
			foreach (GameObject go in dItem.Values) {
				NGUITools.Destroy (go);
			}
			dItem.Clear ();
			InitMusicList (nDiff);
			
			// i counts matching songs in list order, so the third matching song is written into
			// child 2.
			int i = 0;
			foreach (KeyValuePair<int,MusicItem> item in mm.MusicList) {
				if (item.Value.Diff == nDiff && item.Value.ID != MusicManager.TUTORIAL) {
					Transform t = goSongList.transform.GetChild (i);
					if (t) {
						UISongItem uis = t.gameObject.GetComponent<UISongItem> ();
						if (uis) {
							uis.Name = item.Value.Text;
							uis.ID	=	item.Value.ID;
							uis.Icon = item.Value.Icon;
							uis.Lev	 = item.Value.Lev;
						}
						i ++;
					}
				}
			}
		}
	}
	
	private void OnSongEasy (GameObject goSend)
	{
		SetEnabled (goSend.name);
		Invalidate (EASY);
	}
	
	private void OnSongHard (GameObject goSend)
	{
		SetEnabled (goSend.name);
		Invalidate (HARD);
	}
	
	private void OnSongNormal (GameObject goSend)
	{
		SetEnabled (goSend.name);
		Invalidate (NORMAL);
	}
	
	private void SetEnabled (string szName)
	{
		foreach (KeyValuePair<string,GameObject> item in dButton) {
			UIButton uib = item.Value.GetComponent<UIButton> ();
			if (uib) {
				// The clicked button is disabled and the other two enabled, so the current
				// difficulty cannot be picked again.
				uib.isEnabled = (szName == item.Key ? false : true);
			}
		}
	}
}
