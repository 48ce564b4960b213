using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

/// <summary>
/// Interstitial ads on returning to the menu, for players who have not removed ads: a video ad
/// when one is ready, else the house ad (once per request). After an ad the menu offers
/// remove-ads (needpop).
/// </summary>
public class AdmobGameManager : MonoBehaviour
{
	public static AdmobGameManager Instance;
	public static bool needpop;

	const string PLACEMENT = "video";

	// Seconds to wait for a video ad before the house ad is shown instead.
	public float readyWait = 3f;
	[HideInInspector]
	public bool wasOurTry;
	[HideInInspector]
	public bool showOnLoad;

	MenuOurAds ourAd;

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void StartIntersialAd ()
	{
		if (PlayerPrefsM.removead != 0 || !showOnLoad)
			return;
		StopAllCoroutines ();
		StartCoroutine (RequestAd ());
	}

	IEnumerator RequestAd ()
	{
		float waited = 0;
		while (!Advertisement.IsReady (PLACEMENT) && waited < readyWait) {
			waited += Time.unscaledDeltaTime;
			yield return null;
		}
		if (!showOnLoad)
			yield break;
		showOnLoad = false;

		if (Advertisement.IsReady (PLACEMENT)) {
			Advertisement.Show (PLACEMENT, new ShowOptions { resultCallback = result => needpop = true });
		} else if (!wasOurTry && MenuOurAds.Instance != null) {
			wasOurTry = true;
			ourAd = MenuOurAds.Instance;
			ourAd.Show ();
		}
	}

	void Update ()
	{
		// The house ad counts as seen once it is closed.
		if (ourAd != null && !ourAd.gameObject.activeSelf) {
			ourAd = null;
			needpop = true;
		}
	}
}
