// Stand-in for NGUI 2.x UISprite: a widget that shows one sprite of an atlas, by name.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
	}

	string mSpriteName;
	float mFillAmount = 1f;

	/// <summary>How the sprite is drawn; the sliced and tiled subclasses fix it.</summary>
	public virtual Type type { get { return Type.Simple; } }

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>How much of a filled sprite shows, kept within 0..1 as NGUI does (default 1).</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
