// Stand-in for NGUI 2.x UIInput: an input field; the typed text is all the game reads.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
