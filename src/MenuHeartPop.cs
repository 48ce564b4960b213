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
		friend_name.text = name;
		ImageCache.Instance.GetImage (id, friend_pic.material);
	}

	void Close ()
	{
		if (received) {
			ShopManager.ModHearts (1);
		}
		gameObject.SetActive (false);
	}
}
