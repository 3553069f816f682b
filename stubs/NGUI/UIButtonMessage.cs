// Stand-in for NGUI 2.x UIButtonMessage: sends functionName to target when the object is clicked or pressed.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	/// <summary>As NGUI: the target defaults to this object and receives the sender as the argument.</summary>
	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (UIButton.IsSwitchedOff(gameObject)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
