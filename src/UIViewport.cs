using UnityEngine;

/// <summary>
/// This script, when attached to a camera object, limits the camera's rendering to the part of the screen
/// spanned by the two given corner transforms, as seen through the source camera.
/// The camera's orthographic size is scaled to match the height of that area.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f; // whatever the camera's orthographicSize would be if this area took up the whole screen
	Camera mCam;

	void Start () { mCam = camera; if (sourceCamera == null) sourceCamera = Camera.main; }

	void LateUpdate ()
	{
		// Calculate the viewport rect using world coordinates
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right corner gives the lower edge. Example:
			// tl=(100,600), br=(500,200) on a 1000x800 screen gives x 0.1, y 0.25, width 0.4,
			// height 0.5.
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			// Calculate the relative size
			float relativeSize = fullSize * rect.height;

			// Compared first so the camera is written only when the corners have moved.
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}

			if (mCam.orthographicSize != relativeSize)
			{
				mCam.orthographicSize = relativeSize;
			}
		}
	}
}
