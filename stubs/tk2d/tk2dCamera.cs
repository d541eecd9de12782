// Stand-in for 2D Toolkit's camera and camera anchor: the camera only reports the screen's extent
// in world units at its zoom; the anchor only keeps the camera it is pinned to.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
	[SerializeField] float zoomFactor = 1f;

	public float ZoomFactor {
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	/// <summary>The screen's rect in world units (Screen size / ZoomFactor), centred on this camera.</summary>
	public Rect ScreenExtents {
		get {
			float w = Screen.width / zoomFactor;
			float h = Screen.height / zoomFactor;
			Vector3 p = transform.position;
			return new Rect(p.x - w * .5f, p.y - h * .5f, w, h);
		}
	}
}

public class tk2dCameraAnchor : MonoBehaviour {
	public Camera AnchorCamera;
}
