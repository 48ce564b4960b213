// Stand-in for the Unity engine's immediate-mode GUI: OnGUI is never called, so drawing does nothing.
namespace UnityEngine
{
	public class GUI
	{
		public static Matrix4x4 matrix;

		public static void Box (Rect position, string text) { }
		public static void DrawTexture (Rect position, Texture image) { }
	}
}
