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
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor;
		float fixedAspect;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get {
				foreach (Camera c in FindObjectsOfType<Camera> ())
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		// Width over height: the screen's unless set.
		public float aspect
		{
			get { return fixedAspect > 0f ? fixedAspect : Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
			set { fixedAspect = value; }
		}

		public void ResetAspect () { fixedAspect = 0f; }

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

		public Vector3 ScreenToWorldPoint (Vector3 p)
		{
			return ViewportToWorldPoint (new Vector3 (p.x / Screen.width, p.y / Screen.height, p.z));
		}

		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 v = WorldToViewportPoint (p);
			return new Vector3 (v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// A ray from the near plane straight into the scene.
		public Ray ScreenPointToRay (Vector3 position)
		{
			return new Ray (ScreenToWorldPoint (new Vector3 (position.x, position.y, nearClipPlane)), Vector3.forward);
		}
	}
}
