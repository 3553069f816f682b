// Stand-in for NGUI 2.x UIWidget: the base of everything NGUI draws; here it only keeps a color.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	/// <summary>Tint of the widget, white by default.</summary>
	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>The alpha part of the color.</summary>
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}
}
