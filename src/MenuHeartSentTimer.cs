using UnityEngine;

/// <summary>
/// Heart button of a friends-leaderboard row: hidden on the player's own row; for a friend it
/// sends SendHeart(id) to the main menu, or shows the time left (hh:mm) while the last heart to
/// that friend is under a day old.
/// </summary>
public class MenuHeartSentTimer : MonoBehaviour
{
	const int HEART_DELAY = 24 * 60 * 60;

	public GameObject btn_heart;
	public TextMesh txt_timer;

	string id;
	float refresh;

	public void Activate (string id, GameObject main)
	{
		this.id = id;
		MenuButton button = btn_heart.GetComponent<MenuButton> ();
		button.targetObject = main;
		button.targetParameter = id;
		Refresh ();
	}

	void Update ()
	{
		// The time left is redrawn once a second.
		refresh -= Time.unscaledDeltaTime;
		if (refresh <= 0) {
			Refresh ();
		}
	}

	void Refresh ()
	{
		refresh = 1f;
		bool own = id == FacebookManager.user_id;
		int left = 0;
		int sent = PlayerPrefs.GetInt ("sendheart_" + id, 0);
		if (!own && sent > 0) {
			left = sent + HEART_DELAY - Util.GetTimeSec ();
		}

		btn_heart.SetActive (!own && left <= 0);
		txt_timer.gameObject.SetActive (left > 0);
		if (left > 0) {
			txt_timer.text = string.Format ("{0:00}:{1:00}", left / 3600, left / 60 % 60);
		}
	}
}
