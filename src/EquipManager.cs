/*
 * Loads the equipment table from an XML configuration asset into a dictionary keyed by ID, and
 * gathers every ID listed in any item's Suit attribute into one list. Parse fills the table only
 * while it is empty. Query and GetType throw on unknown IDs, and Suit reports whether an ID
 * appears in the gathered list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class EquipManager : MonoBehaviour
{
	// 装备列表
	private	Dictionary<int, EquipItem> 	dEquip = new Dictionary<int, EquipItem> ();
	private List<int>					dSuit = new List<int>();
	// 默认装备
	public class DefaultEquip
	{
		/// <summary>
		/// Five IDs joined by '|', the same format as an item's Suit attribute.
		/// </summary>
		public	static	string	FEMAIL	=	"2100|2200|2300|2400|2500";
		public	static	string	MAILE	=	"1100|1200|1300|1400|1500";
	}
	
	// 解析装备文件
	public	bool Parse ()
	{
		if (dEquip.Count != 0) {
			return true;
		}
		
		UnityEngine.Object uo = GameSupport.GetResourceManager ().QueryAsset (WUrl.GetConfigURL ("Equip"));
		if (!uo) {
			throw new System.NullReferenceException ();
		}
		
		TextAsset ta = uo as TextAsset;
		if (ta) {
			XmlDocument xmlDoc = new XmlDocument ();
			xmlDoc.LoadXml (ta.text);
			XmlNodeList nlRoot = xmlDoc.SelectNodes (XmlWord.XML_ROOT);
			foreach (XmlNode nRoot in nlRoot) {
				XmlNodeList nlEquip = nRoot.SelectNodes (XmlWord.XML_EQUIP);
				foreach (XmlNode nEquip in nlEquip) {
					EquipItem item = new EquipItem ();
					item.ID = System.Convert.ToInt32 (nEquip.Attributes [XmlWord.XML_ID].Value);
					item.Name = nEquip.Attributes [XmlWord.XML_NAME].Value;
					item.Icon = nEquip.Attributes [XmlWord.XML_ICON].Value;
					item.Suit = nEquip.Attributes [XmlWord.XML_SUIT].Value;
					// An empty Suit adds nothing; otherwise each '|'-separated part must be an
					// integer, so 2100|2200 adds 2100 and 2200.
					if(item.Suit.Length > 0)
					{
						string[] aryID = item.Suit.Split(new char[]{'|'});
						foreach(string s in aryID)
						{
							dSuit.Add(Convert.ToInt32(s));
						}
					}
					item.Mount = nEquip.Attributes [XmlWord.XML_MOUNT].Value;
					item.Price = System.Convert.ToInt32 (nEquip.Attributes [XmlWord.XML_PRICE].Value);
					// Sex must be a number from 0 to 255, the range of a byte.
					item.Sex = System.Convert.ToByte (nEquip.Attributes [XmlWord.XML_SEX].Value);
					item.Type = System.Convert.ToInt32 (nEquip.Attributes [XmlWord.XML_TYPE].Value);
					item.Version = System.Convert.ToInt32 (nEquip.Attributes [XmlWord.XML_VERSION].Value);
					item.PriceType = System.Convert.ToInt32 (nEquip.Attributes [XmlWord.XML_PRICETYPE].Value);
					item.Desc = nEquip.Attributes [XmlWord.XML_DESC].Value;
					if (!dEquip.ContainsKey (item.ID)) {
						dEquip.Add (item.ID, item);
					}
				}
			}
			Debug.Log (">> Equip Parse Fnish count=" + dEquip.Count);
		}
		
		return true;
	}
	
	public	void	Clear ()
	{
		// Only the item table is emptied; dSuit keeps its IDs, so the next Parse appends them
		// again, which does not change what Suit returns.
		dEquip.Clear ();
	}
	
	// 查找装备
	public	EquipItem	Query (int nID)
	{
		if (!dEquip.ContainsKey (nID)) {
			throw new System.NullReferenceException (nID.ToString ());
		}
		return dEquip [nID];
	}
	
	public	Dictionary<int,EquipItem> EquipList
	{
		get 
		{
			return dEquip;
		}
	}
	
	// 获取类型
	public	int	GetType(int nID)
	{
		if (!dEquip.ContainsKey (nID)) {
			throw new System.NullReferenceException ();
		}
		return dEquip[nID].Type;
	}
	
	public	bool	Suit(EquipItem item)
	{
		// Linear scan of every gathered suit ID; repeated IDs do not affect the result.
		foreach(int id in dSuit)
		{
			if(id == item.ID)
			{
				return true;
			}
		}
		return false;
	}
	
	public	bool	Suit(int nID)
	{
		foreach(int id in dSuit)
		{
			if(id == nID)
			{
				return true;
			}
		}
		return false;
	}
}
