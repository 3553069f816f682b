/*
 * One row of the song picker: it shows a song's name, icon and star level, and when clicked asks
 * the server to set that song as the room's music. On success it copies the song's name, icon and
 * difficulty text into the room's labels, found by name in the scene. In either case it then
 * destroys the UISONG object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISongItem : UIChildItem
{
	#region 绑定事件
	private const string MUSICITEMICON	=	"MUSICITEMICON";
	private const string SONGLISTNAME	=	"SONGLISTNAME";
	private const string DIFFSTAR		=	"DIFFSTAR";
	private const string DIFFTEXT		=	"DIFFTEXT";
	private const string MUSICICON		=	"MUSICICON";
	private const string SONGNAME		=	"SONGNAME";
	private const string CLICKEDITEM	=	"CLICKEDITEM";
	#endregion
	
	
	public	string 	Name
	{
		set{ SetText(SONGLISTNAME, value); }
	}
	
	public	string 	Icon
	{
		set{ SetImage(MUSICITEMICON, value); }
	}
	
	public int		Lev
	{
		set
		{
			// Shows the first Lev stars of six; Lev 3 shows DIFFSTAR01 to DIFFSTAR03, and any
			// value over 6 shows all six.
			for (int i = 0;i < 6;i ++)
			{
				dLev[i].SetActive (i < value ? true : false);
			}
		}
	}
	
	public	int		ID{get;set;}
	private List<GameObject> dLev = new List<GameObject> ();
	
	private void Awake ()
	{
		Transform tsLev	=	transform.Find (DIFFSTAR);
		if (tsLev)
		{
			// dLev holds six stars only when a DIFFSTAR child exists; a missing DIFFSTAR01 to
			// DIFFSTAR06 child throws.
			for (int i = 1;i <= 6;i ++)
			{
				Transform t = tsLev.Find ("DIFFSTAR0" + i.ToString());
				if (!t) {
					throw new System.NullReferenceException ();
				}
						
				dLev.Add (t.gameObject);
			}
		}
		
		
		string[] aryName = {
			MUSICITEMICON,
			SONGLISTNAME,
		};
		foreach (string szName in aryName)
		{
			Transform t = transform.Find (szName);
			if (t)
			{
				dValue.Add (t.name, t.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Indexed by the song's Diff, 0 to 2, the same values UISong uses for easy, normal and hard.
	/// </summary>
	private static string[] aryDif = {"UI_MusicInfo03","UI_MusicInfo05","UI_MusicInfo04"};
	private void Start ()
	{
		Transform t = transform.Find (CLICKEDITEM);
		if (t)
		{
			GameSupport.RegisterClickedEvent (t.gameObject, OnSongItem);
		}
	}
	
	private void SetRoomText (string szName,string text)
	{
		GameObject go = GameObject.Find (szName);
		if (go)
		{
			UILabel ul = go.GetComponent<UILabel> ();
			if (ul)
			{
				ul.text = text;
			}
		}
	}
	
	private void SetRoomImage (string szName, string text)
	{
		GameObject go = GameObject.Find (szName);
		if (go)
		{
			UISprite us = go.GetComponent<UISprite> ();
			if (us) {
				us.spriteName = text;
			}
		}
	}
	
	public	void	OnSongItem (GameObject goSend)
	{
		GameSupport.GetHttpSession ().SetRoomMusic (PlayerManager.MainID, ID, OnSetRoomMusicResult);
	}
	
	private void	OnSetRoomMusicResult (string text)
	{
		NetResult netResult=	HttpProtocl.ConvertObject<NetResult> (text);
		if (netResult.ret == 0) 
		{
			MusicItem item = GameSupport.GetMusicManager ().Query (ID);
			SetRoomText		(SONGNAME, item.Text);
		    SetRoomImage	(MUSICICON, item.Icon);
			SetRoomImage	(DIFFTEXT, aryDif[item.Diff]);
		}
		GameObject go = GameObject.Find("UISONG");
		if (go)
		{
			Destroy (go);
		}
	}
}
