/*
 * Pause menu that shows the stored loading tip and resumes, restarts or returns to scene 1.
 */
using UnityEngine;

public class Pause : MonoBehaviour
{
	public TextMesh txt_tip;
	public MenuShop shop;

	void OnEnable ()
	{
		txt_tip.text = PlayerPrefs.GetString ("loadingtip");
		shop.main = gameObject;
	}

	void Continue ()
	{
		transform.parent.GetComponent<Hud> ().Continue ();
		gameObject.SetActive (false);
	}

	void Restart ()
	{
		// timeScale is global and survives scene loads, so it is reset to 1 first.
		Time.timeScale = 1;
		Application.LoadLevel (Application.loadedLevelName);
	}

	void Menu ()
	{
		Time.timeScale = 1;

		gameObject.SetActive (false);
		Application.LoadLevel (1);
	}
}
