/*
 * Keeps a static list of names read from the "Name" XML config and hands them out by index or at
 * random; ParseName must fill the list before GetName or RandomName is called.
 */
#region 系统命名空间
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
#endregion

/// <summary>
/// 名字类
/// </summary>
public class NameHelp
{
    /// <summary>
    /// 存储随机名字
    /// </summary>
    static private List<string> dName = new List<string>();

    
    /// <summary>
    /// 解析随机名字配置文件
    /// </summary>
    static public void ParseName()
    {
        try
        {
            UnityEngine.Object content = GameSupport.GetResourceManager().QueryAsset(WUrl.GetConfigURL("Name"));
			if (!content)
                throw new System.NullReferenceException();
			
			TextAsset xml = content as TextAsset;
			if (xml)
            {
				XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml.text);

                // Each call appends the text of the matching child nodes of the document's first
                // node without clearing, so parsing twice lists every name twice; errors are only
                // logged as warnings.
                XmlNodeList nodeList = (doc.FirstChild).SelectNodes(XmlWord.XML_NAME);
                foreach (XmlNode node in nodeList)
                    AddName(node.InnerText);
			}
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// 添加一个名字
    /// </summary>
    /// <param name="szName"></param>
    static public void AddName(string szName)
    {
        dName.Add(szName);
    }

    /// <summary>
    /// 获取一个名字
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    static public string GetName(int i)
    {
        return dName[i];
    }

    /// <summary>
    /// 随机取一个名字返回
    /// </summary>
    /// <returns></returns>
    static public string RandomName()
    {
        // Range excludes the upper bound, so any stored name can be picked; on an empty list it
        // returns 0 and the indexing throws.
        return dName[UnityEngine.Random.Range(0, dName.Count)];
    }

}
