// Stand-in for NGUI 2.x UIPopupList: a drop-down list of strings with one selected.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public OnSelectionChange onSelectionChange;

	string mSelectedItem;
	GameObject mChild;

	/// <summary>Setting a different item calls onSelectionChange with it.</summary>
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (onSelectionChange != null) onSelectionChange(mSelectedItem);
		}
	}

	/// <summary>A tap opens the list beside the popup, as NGUI does: "Drop-down List" with one
	/// "Label" per item; pressing a label selects its item and closes the list. A second tap closes it.</summary>
	void OnClick()
	{
		if (mChild != null)
		{
			Close();
			return;
		}
		mChild = new GameObject("Drop-down List");
		mChild.transform.parent = transform.parent;
		foreach (string item in items)
		{
			GameObject go = new GameObject("Label");
			go.transform.parent = mChild.transform;
			go.AddComponent<UILabel>().text = item;
			UIEventListener.Get(go).onPress = OnItemPress;
		}
	}

	void OnItemPress(GameObject go, bool isPressed)
	{
		if (!isPressed) return;
		selection = go.GetComponent<UILabel>().text;
		Close();
	}

	void Close()
	{
		NGUITools.Destroy(mChild);
		mChild = null;
	}
}
