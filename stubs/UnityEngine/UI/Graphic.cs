// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Text and
// Image keep what is set; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		// UI objects have a RectTransform: one takes the plain Transform's place on first need.
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform> (); }
		}

		public virtual void SetNativeSize () { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		string t = "";
		public int fontSize = 14;

		public virtual string text { get { return t; } set { t = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		// The size of the sprite's rect.
		public override void SetNativeSize ()
		{
			if (sprite != null)
				rectTransform.sizeDelta = new Vector2 (sprite.rect.width, sprite.rect.height);
		}
	}
}
