// Stand-in for NGUI 2.x SpinWithMouse (example script), as the project customised it: target to spin, and a click raises onClick.
using UnityEngine;

public class SpinWithMouse : MonoBehaviour
{
	public Transform target;

	/// <summary>The project's addition (UIRoom.cs assigns it): called with this object when it is clicked.</summary>
	public UIEventListener.VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}
}
