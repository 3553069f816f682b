using UnityEngine;

/// <summary>
/// Settings kept on the device between runs, over PlayerPrefs. A value that was never saved reads
/// as 0 or an empty string, which is what every screen takes as its default.
/// </summary>
public class PlayerPrefsManager
{
	private const string KEY_ACCOUNT		= "Account";
	private const string KEY_USERNAME		= "UserName";
	private const string KEY_SAVEUSERNAME	= "SaveUsername";
	private const string KEY_ADVANCED		= "Advanced";
	private const string KEY_OPENMUSIC		= "OpenMusic";
	private const string KEY_OPENSOUND		= "OpenSound";
	private const string KEY_MUSICDIFF		= "MusicDiff";
	private const string KEY_MUSICID		= "MusicID";

	/// <summary>
	/// The device account the server gave on the first device-id login; empty until then.
	/// </summary>
	public static string Account
	{
		get{ return PlayerPrefs.GetString(KEY_ACCOUNT); }
		set{ SetString(KEY_ACCOUNT, value); }
	}

	/// <summary>
	/// The user name typed at the last login, kept only while SaveUsername is 1.
	/// </summary>
	public static string UserName
	{
		get{ return PlayerPrefs.GetString(KEY_USERNAME); }
		set{ SetString(KEY_USERNAME, value); }
	}

	/// <summary>
	/// 1 remembers the user name, 0 forgets it.
	/// </summary>
	public static int SaveUsername
	{
		get{ return PlayerPrefs.GetInt(KEY_SAVEUSERNAME); }
		set{ SetInt(KEY_SAVEUSERNAME, value); }
	}

	/// <summary>
	/// 0 means the advanced option is checked (Game then hides "Cylinder").
	/// </summary>
	public static int Advanced
	{
		get{ return PlayerPrefs.GetInt(KEY_ADVANCED); }
		set{ SetInt(KEY_ADVANCED, value); }
	}

	/// <summary>
	/// 0 means music on.
	/// </summary>
	public static int OpenMusic
	{
		get{ return PlayerPrefs.GetInt(KEY_OPENMUSIC); }
		set{ SetInt(KEY_OPENMUSIC, value); }
	}

	/// <summary>
	/// 0 means sound on; any other value mutes the menu music.
	/// </summary>
	public static int OpenSound
	{
		get{ return PlayerPrefs.GetInt(KEY_OPENSOUND); }
		set{ SetInt(KEY_OPENSOUND, value); }
	}

	/// <summary>
	/// The difficulty tab last chosen, 0 easy, 1 normal, 2 hard. It indexes a three-entry table,
	/// so a stored value outside 0..2 reads as 0.
	/// </summary>
	public static int MusicDiff
	{
		get
		{
			int nDiff = PlayerPrefs.GetInt(KEY_MUSICDIFF);
			return (nDiff < 0 || nDiff > 2) ? 0 : nDiff;
		}
		set{ SetInt(KEY_MUSICDIFF, value); }
	}

	/// <summary>
	/// The song last chosen; 0 when none was.
	/// </summary>
	public static int MusicID
	{
		get{ return PlayerPrefs.GetInt(KEY_MUSICID); }
		set{ SetInt(KEY_MUSICID, value); }
	}

	/// <summary>
	/// Writes through at once, so a value survives even if the app is killed.
	/// </summary>
	private static void SetString(string szKey, string szValue)
	{
		PlayerPrefs.SetString(szKey, szValue == null ? string.Empty : szValue);
		PlayerPrefs.Save();
	}

	private static void SetInt(string szKey, int nValue)
	{
		PlayerPrefs.SetInt(szKey, nValue);
		PlayerPrefs.Save();
	}
}
