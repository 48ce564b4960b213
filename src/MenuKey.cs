using UnityEngine;

/// <summary>
/// Continue menu shown by the HUD when the player dies: go on with the second chance, a key or
/// a video ad, or end the run.
/// </summary>
public class MenuKey : MonoBehaviour
{
	public GameObject btn_second_chance;
	public GameObject btn_key;
	public GameObject btn_video;
	// Seconds of fly after a continue, so nothing kills the player at once.
	public float safeFlyTime = 2f;

	void OnEnable ()
	{
		ShowButtons ();
	}

	void ShowButtons ()
	{
		Player pl = Player.Instance;
		SetActive (btn_second_chance, pl != null && pl.haveSecondChance);
		SetActive (btn_key, PlayerPrefs.GetInt ("key") > 0);
		SetActive (btn_video, AdvertisementUnity.Instance != null && AdvertisementUnity.Instance.CanShowAds ());
	}

	static void SetActive (GameObject go, bool on)
	{
		if (go != null) {
			go.SetActive (on);
		}
	}

	public void SecondChance ()
	{
		Player pl = Player.Instance;
		if (pl == null || !pl.haveSecondChance)
			return;
		pl.haveSecondChance = false;
		Continue ();
	}

	public void UseKey ()
	{
		int keys = PlayerPrefs.GetInt ("key");
		if (keys <= 0)
			return;
		PlayerPrefsM.setInt ("key", keys - 1);
		Continue ();
	}

	public void WatchVideo ()
	{
		if (AdvertisementUnity.Instance == null)
			return;
		// The ads manager answers with ContinueAfterVideoAdsWatch or ContinueAfterVideoAdsError.
		AdvertisementUnity.Instance.continueMenu = this;
		AdvertisementUnity.Instance.SendMessage ("ShowVideoAdsContinue");
	}

	void ContinueAfterVideoAdsWatch ()
	{
		Continue ();
	}

	void ContinueAfterVideoAdsError ()
	{
		Time.timeScale = 1f;
		ShowButtons ();
	}

	public void No ()
	{
		gameObject.SetActive (false);
		Time.timeScale = 1f;
		if (Player.Instance != null) {
			Player.Instance.isGameEnded = true;
		}
		Hud.Instance.CreateGameResultWindow ();
	}

	// Revives the player where it fell, flying for a moment.
	void Continue ()
	{
		Player pl = Player.Instance;
		gameObject.SetActive (false);
		Time.timeScale = 1f;
		pl.isDead = false;
		pl.timer_dead = 0;
		if (pl.timer_fly < safeFlyTime) {
			pl.timer_fly = safeFlyTime;
		}
		pl.PlayIdleAnimation ();
		if (MissionManager.Instance != null) {
			MissionManager.Instance.AddUseSecondChance ();
		}
	}
}
