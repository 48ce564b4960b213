// Stand-in for the Unity engine's Camera: settings kept as set, and orthographic point maps from the
// camera's position (rotation is ignored; the view covers the whole screen).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags;
		public Color backgroundColor;

		public static Camera main
		{
			get {
				foreach (Camera c in FindObjectsOfType<Camera> ())
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

		public Vector3 ViewportToWorldPoint (Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3 (c.x + (p.x - 0.5f) * 2f * w, c.y + (p.y - 0.5f) * 2f * h, c.z + p.z);
		}

		public Vector3 WorldToViewportPoint (Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3 ((p.x - c.x) / (2f * w) + 0.5f, (p.y - c.y) / (2f * h) + 0.5f, p.z - c.z);
		}

		// Physics.Raycast does not use the ray's geometry.
		public Ray ScreenPointToRay (Vector3 position) => new Ray ();
	}
}
