using UnityEngine;

/// <summary>
/// Popup for a heart sent to or received from a friend; the received heart is given on Close.
/// </summary>
public class MenuHeartPop : MonoBehaviour
{
	public bool received;
	public TextMesh friend_name;
	public Renderer friend_pic;

	public void Setup (string name, string id)
	{
		if (friend_name != null) {
			friend_name.text = name;
		}
		if (friend_pic != null && ImageCache.Instance != null) {
			ImageCache.Instance.GetImage (id, friend_pic.material);
		}
	}

	public void Close ()
	{
		if (received) {
			ShopManager.ModHearts (1);
		}
		gameObject.SetActive (false);
	}
}
