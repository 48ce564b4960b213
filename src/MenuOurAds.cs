/*
 * Full-screen ad panel that replaces the main menu while shown. Instance is set in the constructor
 * so other code can reach the panel.
 */
using UnityEngine;

public class MenuOurAds : MonoBehaviour
{
	public GameObject main_menu;
	public SpriteRenderer adImage;
	public string link;
	public static MenuOurAds Instance;

	public MenuOurAds()
	{
		Instance = this;
	}

	public void Show()
	{
		gameObject.SetActive (true);
		main_menu.SetActive (false);
	}

	void OpenLink()
	{
		if (!string.IsNullOrEmpty (link)) {
			Application.OpenURL (link);
		}
	}

	void Close()
	{
		// The sprite reference is dropped and a garbage collection forced before returning to the
		// main menu.
		adImage.sprite = null;
		System.GC.Collect ();
		main_menu.SetActive (true);
		gameObject.SetActive (false);
	}
}
