// Stand-in for NGUI 2.x UIEventListener: turns the touch messages an object receives into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick()
	{
		if (UIButton.IsSwitchedOff(gameObject)) return;
		if (onClick != null) onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (UIButton.IsSwitchedOff(gameObject)) return;
		if (onPress != null) onPress(gameObject, isPressed);
	}

	/// <summary>The listener on go, added if there is none yet.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
