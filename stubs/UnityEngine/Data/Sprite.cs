// Stand-in for the Unity engine's Sprite: the rect of its texture that the sprite shows.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			// Named after its texture so the host's listings show which picture it is.
			return new Sprite { rect = rect, name = texture != null ? texture.name : "" };
		}
	}
}
