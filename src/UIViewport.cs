using UnityEngine;

/// <summary>
/// This script is attached to the camera if it should follow some specific object
/// in screen space. If it's the main camera for the scene, you don't want this.
/// This is most useful for following the UI scene cameras.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{	
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;	/// Orthographic camera size that would correspond to the whole screen (100%)
	
	Camera mCam;
	
	void Start ()
	{
		mCam = camera;
		// Falls back to the main camera when no source camera is assigned in the inspector.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	
	void LateUpdate ()
	{
		// Nothing changes until both corner transforms are assigned.
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen y grows upward, so the bottom-right y is the rect's bottom. Example: tl
			// (100,700), br (500,300) on 1000x1000 gives (0.1, 0.3, 0.4, 0.4).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			// With fullSize 1 and rect height 0.4, the size is 0.4.
			float height = fullSize * rect.height;
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != height) mCam.orthographicSize = height;
		}
	}
}
