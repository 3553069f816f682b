/*
 * Loads the effect table from an XML configuration asset into a dictionary keyed by ID, and looks
 * entries up by ID. Parse fills the table only while it is empty, so repeated calls do no work.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class EffectManager : MonoBehaviour
{
	private Dictionary<int,EffectItem> dEffect = new Dictionary<int, EffectItem> ();
		
	public bool Parse ()
	{
		if (dEffect.Count != 0) {
			return true;
		}
		
		UnityEngine.Object uo = GameSupport.GetResourceManager ().QueryAsset (WUrl.GetConfigURL ("Effect"));
		// A missing asset throws; an asset that is not a TextAsset leaves the table empty and
		// still returns true.
		if (!uo) {
			throw new System.NullReferenceException ();
		}
		
		TextAsset ta = uo as TextAsset;
		if (ta) {
			XmlDocument xmlDoc = new XmlDocument ();
			xmlDoc.LoadXml (ta.text);
			XmlNodeList nlRoot = xmlDoc.SelectNodes (XmlWord.XML_ROOT);
			foreach (XmlNode nRoot in nlRoot) {
				XmlNodeList nlEffect = nRoot.SelectNodes (XmlWord.XML_EFFECT);
				foreach (XmlNode nEffect in nlEffect) {
					EffectItem item = new EffectItem ();
					item.ID = System.Convert.ToInt32 (nEffect.Attributes [XmlWord.XML_ID].Value);
					item.Type = System.Convert.ToInt32 (nEffect.Attributes [XmlWord.XML_TYPE].Value);
					// Invariant culture makes a value such as 1.5 parse the same under any locale.
					item.Duration = System.Convert.ToSingle (nEffect.Attributes [XmlWord.XML_DURATION].Value, System.Globalization.CultureInfo.InvariantCulture);
					item.Version = System.Convert.ToInt32 (nEffect.Attributes [XmlWord.XML_VERSION].Value);
					item.Mount = nEffect.Attributes [XmlWord.XML_MOUNT].Value;
					item.Name = nEffect.Attributes [XmlWord.XML_NAME].Value;

					// When two entries share an ID, the first one read is kept.
					if (!dEffect.ContainsKey (item.ID)) {
						dEffect.Add (item.ID, item);
					}
				}
			}
			Debug.Log (">> Effect Parse Fnish count=" + dEffect.Count);
		}
	
		return true;
	}
	
	public	Dictionary<int, EffectItem> EffectList {
		get {
			return dEffect;
		}
	}
	
	// 查找效果
	public EffectItem Query (int nID)
	{
		// An unknown ID throws with the ID as the message instead of returning null.
		if (!dEffect.ContainsKey (nID)) {
			throw new System.NullReferenceException (nID.ToString ());
		}
		return dEffect [nID];
	}
}
