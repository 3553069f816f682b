using UnityEngine;

/// <summary>
/// Camera ride at the start of a dance: this object travels from the spawn point toward the main
/// player's Bip001 mount and stops DISTANCE short of it, then keeps that distance while the dancer
/// moves. The main camera, when the scene has one, is carried along with it.
/// </summary>
public class CamPath : MonoBehaviour
{
	/// <summary>
	/// Seconds the ride takes.
	/// </summary>
	private const float DURATION = 3.0f;

	/// <summary>
	/// How far from the target the ride ends, on the line back toward the start.
	/// </summary>
	private const float DISTANCE = 3.0f;

	private Transform tTarget = null;
	private Vector3 vStart;
	private Vector3 vOffset;
	private float fTime = 0f;

	/// <summary>
	/// Starts (or restarts) the ride from goFrom's position. A start closer to the target than
	/// DISTANCE rides nowhere and only follows.
	/// </summary>
	public void StartCam(GameObject goFrom, GameObject goTo)
	{
		if (!goFrom || !goTo)
		{
			throw new System.NullReferenceException();
		}

		tTarget = goTo.transform;
		vStart = goFrom.transform.position;
		fTime = 0f;

		Vector3 vTarget = tTarget.position;
		float fDistance = Vector3.Distance(vStart, vTarget);
		if (fDistance > DISTANCE)
		{
			vOffset = (vStart - vTarget) * (DISTANCE / fDistance);
		}
		else
		{
			vOffset = vStart - vTarget;
		}

		Place(vStart);
	}

	void Update()
	{
		if (!tTarget)
		{
			return;
		}

		fTime += Time.deltaTime;
		Vector3 vEnd = tTarget.position + vOffset;
		if (fTime >= DURATION)
		{
			Place(vEnd);
		}
		else
		{
			// Eases in and out: slow at both ends of the ride.
			float t = fTime / DURATION;
			t = t * t * (3f - 2f * t);
			Place(vStart + (vEnd - vStart) * t);
		}
	}

	private void Place(Vector3 vPos)
	{
		transform.position = vPos;

		Camera cam = Camera.main;
		if (cam)
		{
			cam.transform.position = vPos;
		}
	}
}
