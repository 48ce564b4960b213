using System.IO;
using System.Linq;
using Facebook.Unity;
using Stubs.Server;
using UnityEngine;
using Xunit;

public class AdPrintsTests
{
	// A Facebook user on file who has logged in before; the next launch logs in.
	static void SignedUp ()
	{
		// The process id in the name keeps test processes that run at once from overwriting each
		// other's file.
		string file = Path.Combine (Path.GetTempPath (), "runner-tests-fb-ads-" + System.Environment.ProcessId + ".json");
		File.WriteAllText (file, "{\"id\":\"7001\",\"name\":\"Ann Lee\",\"first_name\":\"Ann\",\"last_name\":\"Lee\"}");
		FB.userFile = file;
		FB.Reset ();
		// Clearing the id means that a later check for "7001" can pass only if this boot logged
		// in.
		FacebookManager.user_id = null;
	}

	static void BootLoggedIn (params (string key, int value)[] prefs)
	{
		SignedUp ();
		TestWorld.Boot (prefs.Append (("facebook_first_login", 1)).ToArray ());
		// Two engine seconds give the automatic login time to finish before the first tap.
		EngineHost.Run (2f);
	}

	[Fact]
	public void BuyingTenPrintsStoresTheOrderTakesTheGemsAndOffersTheShare ()
	{
		BootLoggedIn (("gems", 3));
		Assert.Equal ("7001", FacebookManager.user_id);
		Host.Tap ("main_menu/btn_openshopads");
		Host.Tap ("shop_ADs/content/btn_pack_1");
		EngineHost.Run (3f);
		lock (GameServer.Lock) {
			GameServer.AdOrder o = Assert.Single (GameServer.orders);
			// Pack 1 is 10 prints, and it also costs 2 gems, since 3 gems become 1 below.
			Assert.Equal (("7001", "Ann", "Lee", 10), (o.userId, o.firstName, o.lastName, o.prints));
			Assert.Contains ("7001/picture", o.picLink);
		}
		Assert.Equal (1, PlayerPrefsM.gems);
		Assert.StartsWith ("You bought 10 ads", Host.Find ("shop_ADs/dialog/text").GetComponent<TextMesh> ().text);
		// The share card shows the first and last names on two lines.
		Assert.Equal ("Ann\nLee", Host.Find ("shop_ADs/share_card(Clone)/fb_name").GetComponent<TextMesh> ().text);

		Host.Tap ("shop_ADs/dialog/btn_share");
		EngineHost.Run (5f);
		FB.Photo p = Assert.Single (FB.photos);
		Assert.EndsWith ("\n" + GameServer.shareUrl, p.message);
		Assert.False (TestWorld.Find<MenuShopADs> ("shop_ADs").dialog_go.activeSelf);
		Assert.Equal ("Shared on your Facebook!", TestWorld.Find<PopupStatus> ("popup_status").statusText.text);
		Assert.Equal (0, Debug.errorCount);
	}

	// From the run-start panel, logged out: the shop's pictures give up, then buying logs in and buys.
	[Fact]
	public void BuyingFromTheRunStartPanelLogsInAndBuysAfterThePicturesGaveUp ()
	{
		SignedUp ();
		TestWorld.Boot (("hearts", 1), ("tutorial_finished", 1), ("gems", 3));
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_starring_you");
		// The seven-second wait gives the shop's pictures time to give up while the player is
		// still logged out.
		EngineHost.Run (7f);
		Host.Tap ("GUICamera/shop_ADs/content/btn_pack_1");
		EngineHost.Run (5f);
		// From the run-start panel the price is also 2 gems (3 down to 1), so the purchase went
		// through after the login.
		Assert.Equal (1, PlayerPrefsM.gems);
		Assert.True (Host.Find ("GUICamera/shop_ADs/dialog").activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BuyingIsRefusedWithTooFewGemsOrNoInternet ()
	{
		// One gem is fewer than the 2 that pack 1 costs, so the no-gem popup is the only result.
		BootLoggedIn (("gems", 1));
		Host.Tap ("main_menu/btn_openshopads");
		Host.Tap ("shop_ADs/content/btn_pack_1");
		Assert.True (TestWorld.Find<MenuShopADs> ("shop_ADs").popup_nogem.gameObject.activeSelf);

		Host.Tap ("popup_gem/btn_back");
		// Even with gems still short, the second tap shows the network status and leaves the gem
		// popup closed, so the network refusal comes before the gem check.
		Application.internetReachability = NetworkReachability.NotReachable;
		Host.Tap ("shop_ADs/content/btn_pack_1");
		Assert.Equal ("No internet connection.", TestWorld.Find<PopupStatus> ("popup_status").statusText.text);
		Assert.False (Object.FindObjectOfType<MenuShopADs> ().popup_nogem.gameObject.activeSelf);
		lock (GameServer.Lock)
			Assert.Empty (GameServer.orders);
		Assert.Equal (1, PlayerPrefsM.gems);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AnOwedRefundComesBackAsARewardWithItsGems ()
	{
		// With ads removed, no ad or offer popup comes up over the menu (see AdsTests), so the
		// reward window is all that shows.
		BootLoggedIn (("removead", 1));
		lock (GameServer.Lock)
			GameServer.gemsOwed ["7001"] = 6;
		Host.Tap ("main_menu/btn_openoptions");
		Host.Tap ("options/btn_back");
		// The owed gems are taken up only after the options are opened and closed again and two
		// seconds pass.
		EngineHost.Run (2f);
		Assert.Equal ("6", TestWorld.Find<MenuReward> ("menu_reward").txt.text);
		Host.Tap ("menu_reward/btn_collect");
		Assert.Equal (6, PlayerPrefsM.gems);
		lock (GameServer.Lock)
			Assert.Empty (GameServer.gemsOwed);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ABillboardClickIsPublishedAtTheNextMenuStart ()
	{
		BootLoggedIn (("hearts", 1), ("tutorial_finished", 1), ("gems", 3));
		lock (GameServer.Lock)
			GameServer.orders.Add (new GameServer.AdOrder { userId = "8001", firstName = "Bo", lastName = "Ray", picLink = "https://graph.facebook.com/8001/picture", prints = 10, printsLeft = 10 });
		// The next launch of the game finds another player's prints on the server.
		SignedUp ();
		// The prefs saved so far are reused and the statics are reset, which models the next
		// launch of the game.
		Host.Start (TestWorld.Prefs, false);
		Assert.Equal ("8001", Assert.Single (PlayerDataManager.Instance.adsUserList).id);

		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		EngineHost.Run (7f);
		// The run counts one click both for that ad's owner and overall, and it keeps them locally
		// until it is back in the menu.
		Assert.Equal (1, PlayerDataManager.Instance.adsUserList [0].clicks);
		Assert.Equal (1, PlayerDataManager.Instance.overallClicks);
		Assert.NotNull (Object.FindObjectOfType<FBRandomPicture> ().GetComponent<Renderer> ().material.mainTexture);

		Host.Tap ("GUICamera/btn_pause");
		Host.Tap ("GUICamera/pause/btn_menu");
		EngineHost.Run (2f);
		// Level 1 is the menu scene, where the stored clicks are published.
		Assert.Equal (1, Application.loadedLevel);
		lock (GameServer.Lock) {
			// The server credits the click to the ad's owner (8001) and to the player who saw it
			// (7001).
			Assert.Equal (1, GameServer.adClicks ["8001"]);
			Assert.Equal (1, GameServer.userClicks ["7001"]);
		}
		// Once the clicks are published the local counts drop to 0 and the saved unsynced clicks
		// are emptied.
		Assert.Equal (0, PlayerDataManager.Instance.adsUserList [0].clicks);
		Assert.Equal (0, PlayerDataManager.Instance.overallClicks);
		Assert.Equal ("", PlayerPrefs.GetString ("ads_unsynced_clicks"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AnOrderAndARefundReadFromTheServersFileReachTheGame ()
	{
		string file = Path.Combine (Path.GetTempPath (), "runner-tests-server-" + System.Environment.ProcessId + ".json");
		// picLink is a path relative to the temp folder that leads to a selfie image in the test
		// output's Resources folder, so its 16-pixel width can be checked on the billboard.
		string pic = Path.GetRelativePath (Path.GetTempPath (), Path.Combine (System.AppContext.BaseDirectory, "Resources", "SelfiesPhotos", "selfie_2.png"));
		File.WriteAllText (file, "{\"orders\":[{\"userId\":\"8001\",\"firstName\":\"Bo\",\"lastName\":\"Ray\",\"picLink\":\"" + pic + "\",\"prints\":10}],\"gemsOwed\":{\"7001\":6}}");
		GameServer.stateFile = file;
		// The state file is read only while booting, and the finally block clears it even if the
		// boot throws, so later tests start with an empty server.
		try {
			BootLoggedIn (("hearts", 1), ("tutorial_finished", 1), ("gems", 3), ("removead", 1));
		} finally {
			GameServer.stateFile = null;
		}
		Assert.Equal ("6", TestWorld.Find<MenuReward> ("menu_reward").txt.text);
		Host.Tap ("menu_reward/btn_collect");
		// 3 starting gems plus the 6 owed give 9.
		Assert.Equal (9, PlayerPrefsM.gems);

		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		EngineHost.Run (7f);
		Assert.Equal ("8001", Assert.Single (PlayerDataManager.Instance.adsUserList).id);
		Assert.Equal (16, Object.FindObjectOfType<FBRandomPicture> ().GetComponent<Renderer> ().material.mainTexture.width);
		Assert.Equal (0, Debug.errorCount);
	}
}
