using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

/// <summary>
/// Interstitial ads on coming back to the menu, for players who have not removed ads: the video ad
/// when one is ready and an ad is due (showOnLoad), else the house ad, once per request. After an
/// ad the menu offers remove-ads (needpop).
/// </summary>
public class AdmobGameManager : MonoBehaviour
{
	public static AdmobGameManager Instance;
	public static bool needpop;

	const string PLACEMENT = "video";

	[HideInInspector]
	public bool wasOurTry;
	[HideInInspector]
	public bool showOnLoad;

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
		if (PlayerPrefsM.removead == 0)
			StartCoroutine (RequestInterstitial ());
	}

	// The request answers on the next frame.
	IEnumerator RequestInterstitial ()
	{
		yield return null;
		if (Advertisement.IsReady (PLACEMENT)) {
			if (showOnLoad) {
				showOnLoad = false;
				Advertisement.Show (PLACEMENT, new ShowOptions { resultCallback = OnAdClosed });
			}
		} else if (!wasOurTry) {
			wasOurTry = true;
			MenuOurAds.Instance.Show ();
			needpop = true;
		}
	}

	void OnAdClosed (ShowResult result)
	{
		if (result != ShowResult.Failed)
			needpop = true;
	}
}
