// Stand-in for the Unity engine's renderers and materials: Renderer, MeshRenderer, SpriteRenderer and Material keep
// what is set; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2 (1f, 1f);
		// The renderer that made this copy through Renderer.material (null for a shared material).
		internal object owner;

		public Material () { }

		public Material (Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get {
				if (sharedMaterial == null || !ReferenceEquals (sharedMaterial.owner, this)) {
					Material m = sharedMaterial != null ? new Material (sharedMaterial) : new Material ();
					if (sharedMaterial != null)
						m.name = sharedMaterial.name + " (Instance)";
					m.owner = this;
					sharedMaterial = m;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}
