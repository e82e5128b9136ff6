using UnityEngine;

public static class GestureUtils {
	/// <summary>
	/// The point of the play plane (z = 0) seen at a screen position through the main camera, which
	/// may be tilted.
	/// </summary>
	public static Vector3 ScreenToWorldPos(Vector2 screenPos) {
		Camera cam = Camera.main;
		Vector3 p = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		Vector3 forward = cam.transform.rotation * Vector3.forward;
		// Slides along the view direction from the camera plane down to z = 0.
		return p - forward * (p.z / forward.z);
	}
}
