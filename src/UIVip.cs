/*
 * Shows the VIP panel with two tabs, one per VIP tier. Each tab lists perks read from an XML
 * resource, a price line, and a buy, renew or upgrade button. Awake finds the fixed widgets and
 * loads the perk text. Start picks the starting tab from the player's VIP level and, for existing
 * members, first asks the server for the remaining time. OnTabChange redraws the panel from
 * tabIndex, player.Vip and vipOverplus, and runs after every tab switch, time query and purchase.
 */
using System.Collections.Generic;
using System.Xml;
using System;

using UnityEngine;

public class UIVip : MonoBehaviour
{
	const string btn_pt = "VIPPT";
	const string btn_dm = "VIPDM";
	/// <summary>
	/// Remaining VIP time in seconds, turned into whole days in OnTabChange.
	/// </summary>
	int vipOverplus;
	/// <summary>
	/// Perk lines for tab 0 and tab 1, two strings per XML item.
	/// </summary>
	List<List<string>> vipInfo = new List<List<string>> { new List<string>(), new List<string>() };
	/// <summary>
	/// Tab buttons in index order: VIPPT is 0 and VIPDM is 1.
	/// </summary>
	List<GameObject> tabBtn;
	Player player;

	int tabIndex;
	GameObject content, tariff, btnIcon;

	public UIVip()
	{
		// Created here so that Awake can add to it.
		tabBtn = new List<GameObject>();
	}

    void Awake()
    {
		GameObject goButonObject = GameObject.Find(btn_pt);
		if (!goButonObject)
		{
			throw new NullReferenceException(btn_pt);
		}		
		GameSupport.RegisterClickedEvent(goButonObject, ChangeTab);
		tabBtn.Add(goButonObject);
		
		goButonObject = GameObject.Find(btn_dm);
		if (!goButonObject)
		{
			throw new NullReferenceException(btn_dm);
		}
		tabBtn.Add(goButonObject);
		GameSupport.RegisterClickedEvent(goButonObject, ChangeTab);
		
		this.content = GameObject.Find("VIPTABLE");
		if(!content)
		{
			throw new NullReferenceException("VIPTABLE");
		}
		this.btnIcon = GameObject.Find("VIPBTNBG");
		if(!btnIcon)
		{
			throw new NullReferenceException("VIPBTNBG");
		}
		this.tariff = GameObject.Find("VIPTARIFF");
		if(!tariff)
		{
			throw new NullReferenceException("VIPTARIFF");
		}

		GameSupport.RegisterClickedEvent("VIPCLOSE", OnClose);
		GameSupport.RegisterClickedEvent("VIPBUTTON", OnVipClick);

        LoadVipInfo();
    }
	
	void Start()
	{
		this.tabIndex = 0;
		this.player = GameSupport.GetPlayerManager().GetMain();
		
		this.tabBtn[0].GetComponent<UIButton>().isEnabled = false;
		// A level 2 member starts on tab 1 with both tab buttons disabled.
		if(player.Vip == 2)
		{
			this.tabBtn[1].GetComponent<UIButton>().isEnabled = false;
			this.tabIndex = 1;
		}
		
		// Non-members are drawn at once; members wait for OnQueryVipResult so that the remaining
		// time is known.
		if(this.player.Vip == 0)
		{
			this.OnTabChange();
		}
		else
		{
			HttpSession httpSession = GameSupport.GetHttpSession();
			httpSession.QueryVip(this.player.ID, this.OnQueryVipResult);
		}
	}
	
	void OnQueryVipResult(string msg)
	{
		SCNetQueryVip scnetQueryVip = HttpProtocl.ConvertObject<SCNetQueryVip>(msg);
		if(scnetQueryVip.ret == 0)
		{
			this.vipOverplus = scnetQueryVip.overplus;
			this.OnTabChange();
		}
	}
	
	void ChangeTab(GameObject goSender)
	{
		for(int i = 0; i < tabBtn.Count; i++)
		{
			if(goSender == this.tabBtn[i])
			{
				tabBtn[i].GetComponent<UIButton>().isEnabled = false;
				this.tabIndex = i;
			}
			else
			{
				tabBtn[i].GetComponent<UIButton>().isEnabled = true;
			}			
		}
		
		this.OnTabChange();
	}
	
	void OnTabChange()
	{
		// The loop relies on each destroy taking the child out of content right away; otherwise
		// childCount would not fall.
		while(this.content.transform.childCount > 0)
        {
            NGUITools.Destroy(this.content.transform.GetChild(0).gameObject);
        }
		GameObject labelObject = Resources.Load("VIPLABEL") as GameObject;
		GameObject tObject;
		
		// One label per stored line, so each XML item becomes two rows.
		for(int i = 0; i < vipInfo[this.tabIndex].Count; i++)
		{
			tObject = NGUITools.AddChild(this.content, labelObject);
			UILabel tLabel = tObject.GetComponent<UILabel>();
			tLabel.transform.localScale = new Vector3(22, 25, 1);
			tLabel.text = vipInfo[this.tabIndex][i];
		}
		
		this.content.GetComponent<UITable>().Reposition();
		if(this.tabIndex == 0)
		{
			tariff.GetComponent<UILabel>().text = string.Format(Internationalization.QueryLocalText(10035), 30, 249);
			if(this.player.Vip == 0)
			{
				this.btnIcon.GetComponent<UISprite>().spriteName = "UIVIP_BtnBuy";
			}
			else if(this.player.Vip == 1)
			{
				this.btnIcon.GetComponent<UISprite>().spriteName = "UIVIP_BtnContinue";
			}
		}
		else
		{	
			tariff.GetComponent<UILabel>().text = string.Format(Internationalization.QueryLocalText(10036), 30, 399);
			if(this.player.Vip == 0)
			{
				this.btnIcon.GetComponent<UISprite>().spriteName = "UIVIP_BtnBuy";
			}
			else if(this.player.Vip == 1)
			{
				this.btnIcon.GetComponent<UISprite>().spriteName = "UIVIP_BtnUpgrade";
				// For a level 1 member, 200000 seconds left gives 2 days, shown as "2" with 15.
				// Under one day gives 0 days, shown as "<1" with 5.
				int days = this.vipOverplus / (60 * 60 * 24);
				tariff.GetComponent<UILabel>().text = string.Format(Internationalization.QueryLocalText(10037), days > 0 ? Convert.ToString(days) : "<1", (days + 1) * 5);
			}
			else
			{
				this.btnIcon.GetComponent<UISprite>().spriteName = "UIVIP_BtnContinue";
			}
		}
	}
	
	void OnVipClick(GameObject goSender)
	{
		if(this.player)
		{
			HttpSession httpSession = GameSupport.GetHttpSession();
			// Tab 0 buys type 1 and tab 1 buys type 2.
			httpSession.BuyVip(this.player.ID, this.tabIndex == 0 ? 1 : 2, this.OnBuyVip);
		}
	}
	
	void OnBuyVip(string msg)
	{
		SCNetBuyVip scnetBuyVip = HttpProtocl.ConvertObject<SCNetBuyVip>(msg);
		
		if(scnetBuyVip.ret == 0)
		{
			// The reply's VIP level, gold, money and remaining time replace the player's values
			// before the redraw.
			this.player.Vip = scnetBuyVip.vip;
			this.player.Gold = scnetBuyVip.gold;
			this.player.Money = scnetBuyVip.money;
			this.vipOverplus = scnetBuyVip.overplus;
			// Reaching level 2 locks both tabs and moves to tab 1, as in Start.
			if(this.player.Vip == 2)
			{
				this.tabBtn[0].GetComponent<UIButton>().isEnabled = false;
				this.tabBtn[1].GetComponent<UIButton>().isEnabled = false;
				this.tabIndex = 1;
			}
			
			this.OnTabChange();
		}
	}
	
	void OnClose(GameObject goSender)
	{
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Load 会员信息
    /// </summary>
    void LoadVipInfo()
    {
        // Without the resource both lists stay empty and the tabs show no perk lines.
        TextAsset resInfo = Resources.Load("VipInfoVietnam", typeof(TextAsset)) as TextAsset;
        if (resInfo)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(resInfo.text);

            XmlNodeList levelListVip1 = xmlDoc.GetElementsByTagName("vip1");
            foreach (XmlNode levelNodeVip1 in levelListVip1)
            {
                XmlNodeList itemListVip1 = levelNodeVip1.SelectNodes(XmlWord.XML_ITEM);
                foreach (XmlNode itemNodeVip1 in itemListVip1)
                {
                    // Each item needs both attributes; if one is absent, Attributes returns null
                    // and reading Value throws.
                    vipInfo[0].Add(itemNodeVip1.Attributes[XmlWord.XML_DESC].Value);
                    vipInfo[0].Add(itemNodeVip1.Attributes[XmlWord.XML_TEXT].Value);
                }
            }

            XmlNodeList levelListVip2 = xmlDoc.GetElementsByTagName("vip2");
            foreach (XmlNode levelNodeVip2 in levelListVip2)
            {
                XmlNodeList itemListVip2 = levelNodeVip2.SelectNodes(XmlWord.XML_ITEM);
                foreach (XmlNode itemNodeVip2 in itemListVip2)
                {
                    vipInfo[1].Add(itemNodeVip2.Attributes[XmlWord.XML_DESC].Value);
                    vipInfo[1].Add(itemNodeVip2.Attributes[XmlWord.XML_TEXT].Value);
                }
            }
        }

        Resources.UnloadUnusedAssets();
    }
}
