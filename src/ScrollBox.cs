using UnityEngine;

/// <summary>
/// Vertical drag scrolling of a list (default: the first child), kept between miny and maxy.
/// </summary>
public class ScrollBox : MonoBehaviour
{
	public float miny;
	public float maxy;
	public Transform list;

	bool dragging;
	float last_y;

	void Awake ()
	{
		if (list == null && transform.childCount > 0)
			list = transform.GetChild (0);
	}

	void Update ()
	{
		if (list == null)
			return;
		bool down = false;
		float y = 0f;
		if (Input.touchCount > 0) {
			down = true;
			y = Input.GetTouch (0).position.y;
		} else if (Input.GetMouseButton (0)) {
			down = true;
			y = Input.mousePosition.y;
		}
		if (!down) {
			dragging = false;
			return;
		}
		if (dragging) {
			// Screen pixels to world units of the orthographic camera.
			float scale = 0.01f;
			if (Camera.main != null && Screen.height > 0)
				scale = Camera.main.orthographicSize * 2f / Screen.height;
			Vector3 pos = list.localPosition;
			pos.y += (y - last_y) * scale;
			// When maxy is below miny (nothing to scroll) miny wins.
			if (pos.y > maxy)
				pos.y = maxy;
			if (pos.y < miny)
				pos.y = miny;
			list.localPosition = pos;
		}
		dragging = true;
		last_y = y;
	}
}
