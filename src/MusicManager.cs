/*
 * Loads the music list from the "Music" XML config once into a dictionary keyed by song ID, and
 * serves single lookups, the whole list and a random song ID from it. Parse has to run before the
 * other members, which read only what it stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class MusicManager : MonoBehaviour {

/// <summary>
/// Song ID to item; only Parse fills it, and its being non-empty is what marks the list as loaded.
/// </summary>
private Dictionary<int, MusicItem> dMusic = new Dictionary<int, MusicItem>();
	public const int TUTORIAL = 99999;
	
    /// <summary>
    /// 解析配置文件获取节目内容
    /// </summary>
    /// <returns></returns>
    public bool Parse()
    {
        // Once anything is loaded, later calls return at once; if a bad attribute stopped an
        // earlier parse partway, the items read before it stay and are never read again.
        if (dMusic.Count != 0)
            return true;

		try
        {
            Object content = GameSupport.GetResourceManager().QueryAsset(WUrl.GetConfigURL("Music"));
            if (!content)
                throw new System.NullReferenceException();

            TextAsset xml = content as TextAsset;
			if (xml)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml.text);

                XmlNodeList nodeList = doc.SelectNodes(XmlWord.XML_ROOT);
                foreach (XmlNode nListNode in nodeList)
                {
                    // Each matching node under each root node becomes one item; a missing
                    // attribute or a non-numeric number throws and ends the whole parse.
                    XmlNodeList sNodeList = nListNode.SelectNodes(XmlWord.XML_MP3);
                    foreach (XmlNode node in sNodeList)
                    {
                        MusicItem musicItem = new MusicItem()
                        {
                            ID = System.Convert.ToInt32(node.Attributes[XmlWord.XML_ID].Value),
                            Name = node.Attributes[XmlWord.XML_NAME].Value,
                            Icon = node.Attributes[XmlWord.XML_ICON].Value,
                            Text = node.Attributes[XmlWord.XML_TEXT].Value,
                            Action = node.Attributes[XmlWord.XML_ACTI].Value,
                            Version = System.Convert.ToInt32(node.Attributes[XmlWord.XML_VERSION].Value),
                            Diff = System.Convert.ToInt32(node.Attributes[XmlWord.XML_DIFF].Value),
                            Lev = System.Convert.ToInt32(node.Attributes[XmlWord.XML_LEVEL].Value),
                            AryScore = node.Attributes[XmlWord.XML_SCORE].Value,
                        };

                        // For a duplicate ID the first item read is kept.
                        if (!dMusic.ContainsKey(musicItem.ID))
                            dMusic.Add(musicItem.ID, musicItem);
                    }
                }
                Debug.Log(">> Music Parse Fnish count=" + dMusic.Count);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        // Returns true in every case, including after a logged failure.
        return true;
    }

    /// <summary>
    /// 查询节目在列表中的索引
    /// </summary>
    /// <param name="nID"></param>
    /// <returns></returns>
    public MusicItem Query(int nID)
    {
        // An unknown ID throws with the ID as its message instead of returning null.
        if (!dMusic.ContainsKey(nID))
            throw new System.NullReferenceException(nID.ToString());

        return dMusic[nID];
    }

    /// <summary>
    /// 返回节目列表
    /// </summary>
    public Dictionary<int, MusicItem> MusicList
    {
        get
        {
            return dMusic;
        }
    }

    /// <summary>
    /// 随即获取一个节目ID
    /// </summary>
    /// <returns></returns>
    public int GetRandMusicID()
    {
        List<int> listID = new List<int>();

        // The tutorial is left out, as the song lists leave it out.
        foreach (KeyValuePair<int, MusicItem> item in dMusic)
            if (item.Key != TUTORIAL) listID.Add(item.Key);

        // Random.Range with int bounds excludes the upper one, so the index runs from 0 to
        // Count-1; with no song other than TUTORIAL the list is empty and the indexing throws.
        return listID[Random.Range(0, listID.Count)];
    }
}
