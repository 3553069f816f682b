using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the list rows. dValue maps a node name to the row's child object. It exists before any
/// Awake runs, and each row fills it in its own Awake with the nodes it looks up. A name that is
/// not in dValue, or a node without the widget, makes the setters below do nothing.
/// </summary>
public class UIChildItem : MonoBehaviour
{
	protected Dictionary<string, GameObject> dValue = new Dictionary<string, GameObject>();

	/// <summary>
	/// Registers in dValue the first node of each name among the row and all its descendants,
	/// inactive ones too. A name already registered is kept.
	/// </summary>
	protected void FindNodes(string[] aryName)
	{
		Transform[] aryTrans = GetComponentsInChildren<Transform>(true);
		foreach (Transform tran in aryTrans)
		{
			foreach (string strName in aryName)
			{
				if (strName == tran.name && !dValue.ContainsKey(strName))
				{
					dValue.Add(strName, tran.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Sets the UILabel text of the node registered under szName.
	/// </summary>
	protected void SetText(string szName, string szText)
	{
		if (dValue.ContainsKey(szName) && dValue[szName])
		{
			UILabel label = dValue[szName].GetComponent<UILabel>();
			if (label)
			{
				label.text = szText;
			}
		}
	}

	/// <summary>
	/// The UILabel text of the node registered under szName, or an empty string when there is no
	/// such label.
	/// </summary>
	protected string GetText(string szName)
	{
		if (dValue.ContainsKey(szName) && dValue[szName])
		{
			UILabel label = dValue[szName].GetComponent<UILabel>();
			if (label)
			{
				return label.text;
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Sets the UISprite sprite name of the node registered under szName.
	/// </summary>
	protected void SetImage(string szName, string szImageName)
	{
		if (dValue.ContainsKey(szName) && dValue[szName])
		{
			UISprite sprite = dValue[szName].GetComponent<UISprite>();
			if (sprite)
			{
				sprite.spriteName = szImageName;
			}
		}
	}

	/// <summary>
	/// Tints the UILabel of the node registered under szName.
	/// </summary>
	protected void SetTextColour(string szName, Color colour)
	{
		if (dValue.ContainsKey(szName) && dValue[szName])
		{
			UILabel label = dValue[szName].GetComponent<UILabel>();
			if (label)
			{
				label.color = colour;
			}
		}
	}
}
