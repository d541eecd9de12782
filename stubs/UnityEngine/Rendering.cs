// Stand-in for the Unity engine's camera and renderers: nothing is drawn. The camera is
// orthographic, one world unit per screen pixel, the screen centred on its world position.
namespace UnityEngine
{
	public enum TransparencySortMode { Orthographic }

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public TransparencySortMode transparencySortMode;

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(p.x - Screen.width * 0.5f + c.x, p.y - Screen.height * 0.5f + c.y, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(p.x - c.x + Screen.width * 0.5f, p.y - c.y + Screen.height * 0.5f, p.z - c.z);
		}
	}
}
