// Stand-in for NGUI 2.x TweenAlpha: tweens the alpha of the object's widget (or the first widget below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponentInChildren<UIWidget>();
		if (widget != null) widget.alpha = from * (1f - factor) + to * factor;
	}
}
