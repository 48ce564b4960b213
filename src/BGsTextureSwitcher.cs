using UnityEngine;

/// <summary>
/// Background tile that shows another of its sprites each time it is moved to the end of the strip.
/// </summary>
public class BGsTextureSwitcher : MonoBehaviour
{
	[HideInInspector]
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
		// One of the others: skip over the current one.
		int cur = System.Array.IndexOf (sprites, rend.sprite);
		int i = Random.Range (0, sprites.Length - 1);
		rend.sprite = sprites [i >= cur ? i + 1 : i];
	}
}
