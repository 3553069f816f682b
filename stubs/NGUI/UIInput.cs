// Stand-in for NGUI 2.x UIInput: an input field; the typed text is all the game reads.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value;
			// As NGUI shows typed text in the input's label.
			UILabel label = GetComponent<UILabel>() ?? GetComponentInChildren<UILabel>();
			if (label != null) label.text = value;
		}
	}
}
