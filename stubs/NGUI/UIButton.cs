// Stand-in for NGUI 2.x UIButton: a button that can be switched off; a switched-off button gets no touches.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mIsEnabled = true;

	/// <summary>
	/// NGUI switches the button's collider, so a disabled button receives no OnClick/OnPress at all.
	/// Here the console player does not click it, and the NGUI stand-ins on the object ignore touches.
	/// </summary>
	public bool isEnabled
	{
		get { return mIsEnabled; }
		set { mIsEnabled = value; }
	}

	/// <summary>True when go has a UIButton whose isEnabled is false (its collider would be off).</summary>
	public static bool IsSwitchedOff(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		return button != null && !button.isEnabled;
	}
}
