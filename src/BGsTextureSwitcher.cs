using UnityEngine;

/// <summary>
/// Background tile that shows another of its sprites each time it is moved to the end of the strip.
/// </summary>
public class BGsTextureSwitcher : MonoBehaviour
{
	public Transform cachedTransform;
	public Sprite[] sprites;

	SpriteRenderer rend;

	void Awake ()
	{
		cachedTransform = transform;
		rend = GetComponent<SpriteRenderer> ();
	}

	public void OnRelocate ()
	{
		if (rend == null || sprites == null || sprites.Length == 0)
			return;
		int cur = -1;
		for (int k = 0; k < sprites.Length; k++) {
			if (sprites [k] == rend.sprite)
				cur = k;
		}
		if (cur < 0) {
			rend.sprite = sprites [Random.Range (0, sprites.Length)];
		} else if (sprites.Length > 1) {
			// One of the others: skip over the current one.
			int i = Random.Range (0, sprites.Length - 1);
			if (i >= cur)
				i++;
			rend.sprite = sprites [i];
		}
	}
}
