// Stand-in for NGUI 2.x UIScrollBar: a scroll bar whose position is a value within 0..1.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
