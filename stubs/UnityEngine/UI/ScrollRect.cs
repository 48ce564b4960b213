// Stand-in for the Unity engine's UI ScrollRect: keeps its content and vertical scroll position (0..1, 1 = top).
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition = 1f;
	}
}
