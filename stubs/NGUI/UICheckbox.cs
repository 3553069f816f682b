// Stand-in for NGUI 2.x UICheckbox: a toggle; a click flips it and a change is reported to onStateChange.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public OnStateChange onStateChange;

	// NGUI's startsChecked defaults to true, so an unset checkbox starts checked.
	bool mChecked = true;

	/// <summary>Setting a different value calls onStateChange with the new value.</summary>
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (onStateChange != null) onStateChange(mChecked);
		}
	}

	void OnClick()
	{
		if (!enabled || UIButton.IsSwitchedOff(gameObject)) return;
		isChecked = !isChecked;
	}
}
