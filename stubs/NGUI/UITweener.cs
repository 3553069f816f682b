// Stand-in for NGUI 2.x UITweener: the base of the tweens; plays once over game time, after a delay.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		BounceIn,
	}

	public Method method = Method.Linear;
	public float delay = 0f;
	public float duration = 1f;

	float mElapsed;
	bool mFinished;

	/// <summary>
	/// Game time runs from the first frame after the tween is added. Nothing moves until delay has
	/// passed; then the tween samples (time - delay) / duration through the curve, lands exactly on
	/// the end value and switches itself off. (Protected, so a lookup on the subclass finds it.)
	/// </summary>
	protected void Update()
	{
		if (mFinished) return;
		mElapsed += Time.deltaTime;
		if (mElapsed < delay) return;
		float factor = duration > 0f ? (mElapsed - delay) / duration : 1f;
		if (factor >= 1f)
		{
			mFinished = true;
			OnUpdate(1f);
			enabled = false;
			return;
		}
		OnUpdate(Curve(factor));
	}

	float Curve(float t)
	{
		switch (method)
		{
		case Method.EaseIn: return 1f - (float)System.Math.Sin(0.5 * System.Math.PI * (1f - t));
		case Method.BounceIn: return Bounce(t);
		default: return t;
		}
	}

	// NGUI's bounce curve: four parabolic hops that end on 1.
	static float Bounce(float t)
	{
		if (t < 0.363636f) return 7.5685f * t * t;
		if (t < 0.727272f) { t -= 0.545454f; return 7.5625f * t * t + 0.75f; }
		if (t < 0.90909f) { t -= 0.818181f; return 7.5625f * t * t + 0.9375f; }
		t -= 0.9545454f;
		return 7.5625f * t * t + 0.984375f;
	}

	/// <summary>Applies the tween at factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor);
}
