/*
 * Drives one seat's nameplate in the room view. Awake caches the plate's named children in dValue
 * and loads ten localized titles into the shared static msg array, and the write-only properties
 * then show, hide or fill those children. UIRoom.UpdateHeadTitle attaches this component to each
 * plate and sets Nick, Master, Title, Vip and, for non-masters, Ready in that order. Because
 * Master always clears Ready, a master's ready sprite stays hidden. Title turns a level number
 * into a colored title through SetTitle.
 */
using UnityEngine;

public class UINick : UIChildItem {
	
	private const string PLAYERNAME		= "PLAYERNAME";	
	private const string PLAYERTITLE 	= "PLAYERTITLE";
	private const string HOSTSPRITE 	= "HOSTSPRITE";
	private const string READYSPRITE 	= "READYSPRITE";
	private const string PLAYERVIP 		= "PLAYERVIP";
	
	private PlayerManager	plMgr = null;
	private short			shLev = 0;
	private int				iVipLev = 0;
	
	// 头衔对应等级LV1-LV10
	private static string[] msg = null;
	
	public UINick()
	{			
	}
	
	// Use this for initialization
	void Awake ()
	{
		plMgr = GameSupport.GetPlayerManager();
		Player player = plMgr.GetMain();
		shLev = player.Lev;		
		iVipLev = player.Vip;
		
		// Only children found directly under this plate are cached. A missing child leaves its key
		// out, and the Master, Ready and Vip setters check ContainsKey so they skip it without
		// error.
		string[] itemArray = { PLAYERNAME, HOSTSPRITE, READYSPRITE, PLAYERTITLE, PLAYERVIP };
		foreach( string item in itemArray )
		{
			Transform transform = base.transform.Find(item);
			if(transform)
			{
				dValue.Add(item, transform.gameObject);
			}
		}
		
		// msg is static, so every plate shares it and each Awake rebuilds it with the same ten
		// texts; SetTitle reads it by band index 0 to 9.
		msg = new string[10]{
		 Internationalization.QueryLocalText(10050),
		 Internationalization.QueryLocalText(10051),
		 Internationalization.QueryLocalText(10052),
		 Internationalization.QueryLocalText(10053),
		 Internationalization.QueryLocalText(10054),
		 Internationalization.QueryLocalText(10055),
		 Internationalization.QueryLocalText(10056),
		 Internationalization.QueryLocalText(10057),
		 Internationalization.QueryLocalText(10058),
		 Internationalization.QueryLocalText(10059)
		 };
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	public string Nick
	{
		set
		{
			SetText(PLAYERNAME, value);
		}
	}
	
	public bool Master
	{
		set
		{
			if(dValue.ContainsKey(HOSTSPRITE))
			{
				dValue[HOSTSPRITE].SetActive(value);
			}
			
			// Setting Master, whether true or false, hides the ready sprite; a later Ready write
			// can show it again.
			Ready = false;
		}
	}
	
	public bool Ready
	{
		set
		{
			if(dValue.ContainsKey(READYSPRITE))
			{
				dValue[READYSPRITE].SetActive(value);
			}
		}
	}
	
	public string Title
	{
		set
		{
			// The value is the seat player's level as text.
			SetTitle(PLAYERTITLE,System.Convert.ToInt16(value));
		}
	}
	
	public int Vip
	{
		set
		{
			if(dValue.ContainsKey(PLAYERVIP))
			{
				// The icon shows only for positive values; 0 hides it and skips the sprite change.
				dValue[PLAYERVIP].SetActive(value > 0?true:false);
				if(value > 0)
				{			
					// aryVip is indexed by the VIP level, so only 1 (UIVIP_VIP) and 2
					// (UIVIP_GoldVIP) pick a sprite; index 0 is never read because of the check
					// above.
					string[] aryVip = {string.Empty, "UIVIP_VIP", "UIVIP_GoldVIP"};
					SetImage(PLAYERVIP, aryVip[value]);
				}
			}
		}
	}
	
	/// <summary>
	/// Levels map in bands of three: 1-3 gives msg[0], 4-6 gives msg[1], up to 28-30 giving msg[9];
	/// level 14 gives msg[4]. Above 30 the label is left unchanged. strTitle is a child of this
	/// plate, and the method throws if it is missing.
	/// </summary>
	public void SetTitle(string strTitle,short shLev)
	{
		GameObject goTitle = dValue.ContainsKey(strTitle) ? dValue[strTitle] : null;	
		if(!goTitle)
		{
			throw new System.NullReferenceException();
		}
		
		UILabel lblTitle = goTitle.GetComponent<UILabel>();
		// If the child has no UILabel, neither text nor color changes.
		if(lblTitle)
		{
			// Any level up to 3, including 0 or a negative value, takes the first title. Colors
			// are 0-255 channel values divided by 255 to reach Unity's 0-1 range.
			if(shLev <= 3)
			{
				lblTitle.text = msg[0];
				lblTitle.color = new Color(255f/255f,247.0f/255f,214.0f/255f);
			}
			else if(shLev <= 6 && shLev >= 4)
			{
				lblTitle.text = msg[1];
				lblTitle.color = new Color(201.0f/255f,253.0f/255f,75.0f/255f);
			}
			else if(shLev <= 9 && shLev >= 7)
			{
				lblTitle.text = msg[2];
				lblTitle.color = new Color(148.0f/255f,252.0f/255f,236.0f/255f);
			}
			else if(shLev <= 12 && shLev >= 10)
			{
				lblTitle.text = msg[3];
				lblTitle.color = new Color(35.0f/255f,199.0f/255f,255.0f/255f);
			}
			else if(shLev <= 15 && shLev >= 13)
			{
				lblTitle.text = msg[4];
				lblTitle.color = new Color(255.0f/255f,130.0f/255f,130.0f/255f);
			}
			else if(shLev <= 18 && shLev >= 16)
			{
				lblTitle.text = msg[5];
				lblTitle.color = new Color(245.0f/255f,17.0f/255f,0);
			}
			else if(shLev <= 21 && shLev >= 19)
			{
				// For example level 20 falls in 19-21, giving msg[6] in color (234/255, 132/255,
				// 1), about (0.918, 0.518, 1.0).
				lblTitle.text = msg[6];
				lblTitle.color = new Color(234.0f/255f,132.0f/255f,1f);
			}
			else if(shLev <= 24 && shLev >= 22)
			{
				lblTitle.text = msg[7];
				lblTitle.color = new Color(153.0f/255f,85.0f/255f,253.0f/255f);
			}
			else if(shLev <= 27 && shLev >= 25)
			{
				lblTitle.text = msg[8];
				lblTitle.color = new Color(255.0f/255f,250.0f/255f,104.0f/255f);
			}
			else if(shLev <= 30 && shLev >= 28)
			{
				lblTitle.text = msg[9];
				lblTitle.color = new Color(255.0f/255f,174.0f/255f,0);
			}
		}
	}
}
