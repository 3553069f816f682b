// Stand-in for NGUI 2.x TweenRotation: tweens the object's local rotation, given as Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	// NGUI slerps the two rotations; here the angles are interpolated, which ends on the same rotation.
	protected override void OnUpdate(float factor)
	{
		transform.localEulerAngles = from * (1f - factor) + to * factor;
	}
}
