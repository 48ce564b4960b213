// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, Text and Image keep what is
// set; nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		// UI objects have a RectTransform: one takes the plain Transform's place on first need.
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform> (); }
		}
	}

	public class Text : Graphic
	{
		string t = "";

		public string text { get { return t; } set { t = value ?? ""; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		public void SetNativeSize ()
		{
			if (sprite != null)
				rectTransform.sizeDelta = new Vector2 (sprite.rect.width, sprite.rect.height);
		}
	}
}
