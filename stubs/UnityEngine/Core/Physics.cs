// Stand-in for the Unity engine: the 3D physics the scripts touch. Physics.Raycast does no geometry:
// it hits the collider of the object that the host's current touch names (Input.target).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component { }

	public sealed class BoxCollider : Collider { }

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public struct Ray { }

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast (ray, out hitInfo, maxDistance, DefaultRaycastLayers);

		/// <summary>Hits the first Collider of Input.target when that object is active and on a layer
		/// of the mask; the ray's geometry is not used.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit ();
			GameObject go = Input.target;
			if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
				return false;
			Collider c = go.GetComponent<Collider> ();
			if (c == null)
				return false;
			hitInfo = new RaycastHit { collider = c, point = go.transform.position };
			return true;
		}
	}

	/// <summary>Unity's built-in layers; any other name gets a user layer (8 and up) when first asked.</summary>
	public struct LayerMask
	{
		static Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public static int NameToLayer (string layerName)
		{
			if (string.IsNullOrEmpty (layerName))
				return -1;
			if (!layers.TryGetValue (layerName, out int layer)) {
				layer = 8 + layers.Count - 5;
				if (layer > 31)
					return -1;
				layers [layerName] = layer;
			}
			return layer;
		}
	}
}
