// Stand-in for NGUI 2.x UIDraggablePanel: a clipped panel whose content is scrolled by moving the panel.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mStart;

	void Awake()
	{
		mStart = transform.localPosition;
	}

	/// <summary>Scrolls back to where the panel started (NGUI: the top of the content).</summary>
	public void ResetPosition()
	{
		transform.localPosition = mStart;
	}

	/// <summary>Moves the panel by the given offset (NGUI takes it in world units; no scale here).</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		transform.localPosition = transform.localPosition + absolute;
	}
}
