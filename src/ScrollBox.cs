using UnityEngine;

/// <summary>
/// Vertical drag scrolling of a list, kept between miny and maxy; a drag starts with a touch on
/// the box.
/// </summary>
public class ScrollBox : MonoBehaviour
{
	public float miny;
	public float maxy;
	public Transform list;

	bool dragging;
	float last_y;

	void Update ()
	{
		if (Control.touch_press) {
			dragging = Control.touching == gameObject;
			last_y = Control.touch.y;
		} else if (!Control.touch_on)
			dragging = false;

		if (dragging) {
			// Screen pixels to world units of the orthographic camera.
			float scale = Camera.main.orthographicSize * 2f / Screen.height;
			Vector3 pos = list.localPosition;
			pos.y += (Control.touch.y - last_y) * scale;
			// When maxy is below miny (nothing to scroll) miny wins.
			if (pos.y > maxy)
				pos.y = maxy;
			if (pos.y < miny)
				pos.y = miny;
			list.localPosition = pos;
			last_y = Control.touch.y;
		}
	}
}
