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

	public bool CanContinue ()
	{
		return Player.Instance.haveSecondChance || PlayerPrefsM.key > 0 || CanWatchVideo ();
	}

	bool CanWatchVideo ()
	{
		return AdvertisementUnity.Instance.CanShowAds ();
	}

	void ShowButtons ()
	{
		btn_second_chance.SetActive (Player.Instance.haveSecondChance);
		btn_key.SetActive (PlayerPrefsM.key > 0);
		btn_video.SetActive (CanWatchVideo ());
	}

	void SecondChance ()
	{
		Player.Instance.haveSecondChance = false;
		Continue ();
	}

	void UseKey ()
	{
		PlayerPrefsM.setInt ("key", PlayerPrefsM.key - 1);
		Continue ();
	}

	void WatchVideo ()
	{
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

	void No ()
	{
		gameObject.SetActive (false);
		Time.timeScale = 1f;
		Hud.Instance.EndRun ();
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
		MissionManager.Instance.AddUseSecondChance ();
	}
}
