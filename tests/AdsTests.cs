using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests
{
	// Plays district 1 and comes back to the menu with an ad due, as MenuMap and MenuResult do.
	static void BackFromAGame (bool adReady, params (string key, int value)[] prefs)
	{
		TestWorld.Boot (prefs);
		Advertisement.ready = adReady;
		EngineHost.LoadScene (3);
		EngineHost.Run (1f);
		// The flag is set after the game scene has loaded, so that the load of the menu that
		// follows is the one that shows the ad.
		AdmobGameManager.Instance.showOnLoad = true;
		Application.LoadLevel (1);
		EngineHost.Run (1f);
	}

	static bool Shown (string name)
	{
		// Children are looked up by name under the "menu" object, and only their own active flag
		// counts.
		return Host.Find ("menu").transform.Find (name).gameObject.activeSelf;
	}

	[Fact]
	public void BackFromAGameShowsAnInterstitialThenTheRemoveAdsOffer ()
	{
		BackFromAGame (true);
		Assert.Equal ("video", Advertisement.lastShown);
		// The flag is cleared once the ad has shown, so the next menu load shows none.
		Assert.False (AdmobGameManager.Instance.showOnLoad);
		Assert.False (Shown ("our_ads"));
		Assert.False (Shown ("main_menu"));
		Host.Tap ("popremovead/btn_back");
		Assert.True (Shown ("main_menu"));
		Assert.False (Shown ("popremovead"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void WithNoAdToBeHadTheHouseAdShowsInstead ()
	{
		BackFromAGame (false);
		Assert.Equal (0, Advertisement.shownCount);
		Assert.False (Shown ("main_menu"));
		Host.Tap ("our_ads/btn_open");
		Assert.Equal ("https://example.com/", Application.lastOpenedURL);
		Host.Tap ("our_ads/btn_close");
		Assert.False (Shown ("our_ads"));
		Assert.True (Shown ("popremovead"));
		Host.Tap ("popremovead/btn_back");
		Assert.True (Shown ("main_menu"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AdsRemovedShowNoAd ()
	{
		BackFromAGame (false, ("removead", 1));
		Assert.True (Shown ("main_menu"));
		Assert.False (Shown ("our_ads"));
		Assert.False (Shown ("popremovead"));
	}

	[Fact]
	public void BuyingRemoveAdsIsRefusedUnpaid ()
	{
		TestWorld.Boot ();
		// needpop asks the menu to open the remove-ads offer, and the short run lets it open.
		AdmobGameManager.needpop = true;
		EngineHost.Run (0.1f);
		Host.Tap ("popremovead/btn_buy");
		Assert.Equal (0, PlayerPrefsM.removead);
		// Neither the in-memory flag nor the saved pref is set, because the purchase was not paid.
		Assert.Equal (0, PlayerPrefs.GetInt ("removead"));
		Assert.True (Shown ("popremovead"));
		Host.Tap ("popremovead/btn_back");
		Assert.True (Shown ("main_menu"));
	}

	// Free gems: waits while the video is not ready, pays 2 gems for a watched one, and gives
	// nothing once the network has no more.
	[Fact]
	public void RewardedVideoForFreeGems ()
	{
		TestWorld.Boot ();
		Advertisement.ready = false;
		// One fill allows one rewarded video, after which the network has none left.
		Advertisement.fillsLeft = 1;
		Host.Tap ("main_menu/btn_openshop");
		Host.Tap ("shop/btn_freegems");
		EngineHost.Run (1f);
		Assert.Equal (0, PlayerPrefsM.gems);
		// Time scale is 1 while the video is waiting, so the game is not left paused.
		Assert.Equal (1f, Time.timeScale);

		Advertisement.ready = true;
		EngineHost.Run (1.5f);
		// The watched video pays 2 gems, taking 0 to 2.
		Assert.Equal (2, PlayerPrefsM.gems);
		Assert.Equal (1f, Time.timeScale);

		Host.Tap ("shop/btn_freegems");
		EngineHost.Run (1f);
		Assert.Equal (2, PlayerPrefsM.gems);
		Assert.False (AdvertisementUnity.Instance.CanShowAds ());
		Assert.Contains ("No More ADs", PopupStatus.Instance.statusText.text);
		Assert.Equal (0, Debug.errorCount);
	}
}
