// Stand-in for the Unity engine's UI ScrollRect: keeps its content and scroll position (0..1, 1 = top / right).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition = 1f;

		public Vector2 normalizedPosition
		{
			get { return new Vector2 (horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}
	}
}
