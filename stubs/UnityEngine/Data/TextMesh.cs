// Stand-in for the Unity engine's TextMesh (3D text) and TextAnchor: data holders, no drawing.
namespace UnityEngine
{
	public enum TextAnchor { MiddleCenter }

	public sealed class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public float characterSize = 1f;
	}
}
