/*
 * Drives the main menu scene end to end: each test boots a world with given saved values, taps
 * objects by their hierarchy path, and checks which objects are shown, the saved values and the
 * label texts. The helpers at the top read state back. Active holds only for objects that
 * GameObject.Find can reach, which are active ones. Text and Status read label text, and Loc gives
 * the localized string a screen is expected to show. The last two tests call MissionManager and
 * the wheel queue directly to pin their rules. Most tests end by checking Debug.errorCount, so an
 * error that is only logged still fails them.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static bool Active (string path) => GameObject.Find (path) != null;
	static string Text (string path) => Host.Find (path).GetComponent<TextMesh> ().text;
	/// <summary>
	/// Refusals and confirmations all land in the shared popup_status object, so each of them is
	/// checked through this one text.
	/// </summary>
	static string Status () => TestWorld.Find<PopupStatus> ("popup_status").statusText.text;
	static string Loc (string key) => TextManager.Instance.GetLoc (key);

	[Fact]
	public void ShopSellsPacksForGemsAndGoesBack ()
	{
		TestWorld.Boot (("gems", 10));
		Host.Tap ("main_menu/btn_openshop");
		// Opening the shop hides the menu, and the shop's Back must bring it back, which is
		// checked at the end.
		Assert.False (Active ("main_menu"));
		Host.Tap ("shop/shop_coins/btn_pack_1");
		// Starting from 10 gems, the first coin pack takes 5 gems and adds 2500 coins, which gives
		// the pair (5, 2500).
		Assert.Equal ((5, 2500), (PlayerPrefsM.gems, PlayerPrefsM.coins));
		Assert.Equal (Loc ("@coins_successfully_bought"), Status ());
		Host.Tap ("popup_status/btn_close");

		Host.Tap ("shop/btn_tab_hearts");
		Host.Tap ("shop/shop_hearts/btn_pack_1");
		// With only 5 gems left, the hearts pack can't be paid for: the no-gems popup opens and
		// neither gems nor hearts change.
		Assert.True (Active ("shop/popup_nogem"));
		Assert.Equal ((5, 0), (PlayerPrefsM.gems, PlayerPrefsM.hearts));
		Host.Tap ("shop/popup_nogem/btn_back");

		Host.Tap ("shop/btn_tab_gems");
		Host.Tap ("shop/shop_gems/btn_pack_1");
		// The gem pack goes through the billing store, and with no paid answer set the count stays
		// at 5.
		Assert.Equal (5, PlayerPrefsM.gems);
		Host.Tap ("shop/btn_freegems");
		// Free gems arrive after a delay, so one second is run before the count rises from 5 to 7.
		EngineHost.Run (1f);
		Assert.Equal (7, PlayerPrefsM.gems);

		Host.Tap ("shop/btn_back");
		Assert.True (Active ("main_menu"));
		// Once the menu is back, its gem label must show the new total.
		Assert.Equal ("7", Text ("main_menu/status/gems"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BuyPopupGoesBackOrOpensTheShopOnItsTab ()
	{
		TestWorld.Boot ();
		// Play opens the hearts popup here, and its Back returns to the menu.
		Host.Tap ("main_menu/btn_play");
		Host.Tap ("popup_heart/btn_back");
		Assert.False (Active ("popup_heart"));
		Assert.True (Active ("main_menu"));
		Host.Tap ("main_menu/btn_play");
		Host.Tap ("popup_heart/btn_shop");
		// The popup's shop button opens the shop on the hearts tab, with the coins tab and the
		// menu hidden.
		Assert.True (Active ("shop/shop_hearts"));
		Assert.False (Active ("shop/shop_coins") || Active ("main_menu"));
		Host.Tap ("shop/btn_back");
		Assert.True (Active ("main_menu"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void OptionsToggleMusicAndSound ()
	{
		TestWorld.Boot ();
		AudioSource music = TestWorld.Find<AudioSource> ("menu_managers/music");
		AudioSource sfx = Camera.main.GetComponent<AudioSource> ();
		Assert.True (music.isPlaying);
		Host.Tap ("main_menu/btn_openoptions");
		// Music plays at boot, and the stored sound and music flags both start at 1.
		Assert.Equal ((1, 1), (PlayerPrefsM.sound, PlayerPrefsM.music));
		Assert.True (Active ("options/btn_music/on"));

		Host.Tap ("options/btn_music");
		// Each toggle writes its flag at once and stops or restarts the menu music, and the on
		// icon follows the flag.
		Assert.Equal (0, PlayerPrefs.GetInt ("music"));
		Assert.False (music.isPlaying);
		Assert.False (Active ("options/btn_music/on"));
		Host.Tap ("options/btn_music");
		Assert.True (music.isPlaying);

		Assert.Equal (1f, sfx.volume);
		Host.Tap ("options/btn_sound");
		Assert.Equal (0, PlayerPrefs.GetInt ("sound"));
		// Sound off takes effect as a zero volume on the main camera's AudioSource.
		Assert.Equal (0f, sfx.volume);
		Host.Tap ("options/btn_back");
		Assert.True (Active ("main_menu"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void StatsShowTheStoredTotals ()
	{
		TestWorld.Boot (("distance_all", 123456), ("distance_best", 2000), ("gold_all", 7005));
		Host.Tap ("main_menu/btn_stats");
		// Stored totals are shown with thousands separators and distances get a metre suffix, so
		// 123456 becomes 123,456 m; gold has no suffix.
		Assert.Equal ("123,456 m", Text ("stats/distance_all"));
		Assert.Equal ("2,000 m", Text ("stats/distance_best"));
		Assert.Equal ("7,005", Text ("stats/total_gold"));
		Host.Tap ("stats/btn_back");
		Assert.True (Active ("main_menu"));
		Assert.False (Active ("stats"));
	}

	[Fact]
	public void CharactersShowTheStoredOneOrTheFirst ()
	{
		TestWorld.Boot ();
		// The character is read when the screen opens, so it is set after boot and changed between
		// the two openings.
		PlayerPrefs.SetString ("character", "dog");
		Host.Tap ("main_menu/btn_opencharacters");
		Assert.True (Active ("characters/player_dog"));
		Host.Tap ("characters/btn_back");
		PlayerPrefs.SetString ("character", "unknown");
		Host.Tap ("main_menu/btn_opencharacters");
		// An unknown name falls back to the cat, the first character, and the dog's object stays
		// hidden.
		Assert.True (Active ("characters/player_cat"));
		Assert.False (Active ("characters/player_dog"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void MissionsCollectSkipAndRankReward ()
	{
		// Mission 0 finished, 1 and 2 running; one star short of rank 2.
		TestWorld.Boot (("biggest_mission_idx", 3), ("mission_state_0", 2), ("mission_cnt_0", 1),
			("mission_state_1", 1), ("mission_state_2", 1), ("collected_stars", 2), ("coins", 1000));
		Host.Tap ("main_menu/btn_showmissions");
		// Slot numbers on screen start at 1, so mission_1 shows mission 0, which is finished and
		// waiting to be collected.
		Assert.True (Active ("missions/mission_1/comp") && Active ("missions/mission_1/collect"));
		// The second slot's skip price equals the 1000 coins held, and that amount is later spent
		// exactly.
		Assert.Equal ("1000", Text ("missions/mission_2/uncomp/btn_skip/text"));

		Host.Tap ("missions/mission_1/collect");
		Assert.Equal ("1", Text ("menu_reward/items/txt"));
		// Collecting pays one gem. The star it adds reaches rank 2, so the same reward panel shows
		// the rank next.
		Host.Tap ("menu_reward/btn_collect");
		Assert.Equal (1, PlayerPrefsM.gems);
		// The rank reward comes once.
		Assert.True (Active ("menu_reward/rank"));
		Assert.Equal ("2", Text ("menu_reward/rank/rank_txt"));
		Host.Tap ("menu_reward/btn_collect");
		// The second collect closes the panel after a short run, and the freed slot takes the next
		// index, 3.
		EngineHost.Run (1f);
		Assert.False (Active ("menu_reward"));
		Assert.Equal (Loc ("@mission3"), Text ("missions/mission_1/uncomp/text"));

		// With the coins still at 1000, the third slot's skip is refused and opens the buy-gold
		// popup instead.
		Host.Tap ("missions/mission_3/uncomp/btn_skip");
		Assert.True (Active ("popup_gold"));
		Assert.Equal (1000, PlayerPrefsM.coins);
		Host.Tap ("popup_gold/btn_back");
		Host.Tap ("missions/mission_2/uncomp/btn_skip");
		// Skipping the second slot spends the 1000 coins down to 0, marks mission 1 skipped, and
		// refills the slot with mission 4.
		Assert.Equal (0, PlayerPrefsM.coins);
		Assert.Equal (MissionManager.STATE_SKIPPED, MissionManager.Instance.getMissionState (1));
		Assert.Equal (Loc ("@mission4"), Text ("missions/mission_2/uncomp/text"));
		Host.Tap ("missions/btn_back");
		Assert.True (Active ("main_menu"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void LuckyWheelFreeOncePaidAfterAndRefusedOffline ()
	{
		TestWorld.Boot ();
		Host.Tap ("main_menu/btn_luckyspin");
		// Only the free spin is offered on the first visit.
		Assert.False (Active ("luckyspin/btn_spinbuy"));
		Host.Tap ("luckyspin/btn_spinfree");
		// Twenty-five seconds let the wheel stop and its result panel open.
		EngineHost.Run (25f);
		// The result is the first entry of the stored queue; sector 3 loses.
		bool lost = PlayerPrefs.GetString ("queued_rewards_str").Split (',') [0] == "3";
		Assert.Equal (lost, Active ("luckyspin/loose_menu"));
		Assert.Equal (!lost, Active ("menu_reward"));
		Host.Tap (lost ? "luckyspin/loose_menu/btn_close" : "menu_reward/btn_collect");

		Host.Tap ("luckyspin/btn_back");
		Host.Tap ("main_menu/btn_luckyspin");
		// Once the free spin is used, only the paid spin shows, and with no gems it opens the
		// buy-gems popup.
		Assert.False (Active ("luckyspin/btn_spinfree"));
		Host.Tap ("luckyspin/btn_spinbuy");
		Assert.True (Active ("popup_gem"));
		Host.Tap ("popup_gem/btn_back");
		Host.Tap ("luckyspin/btn_back");

		// Days later, offline: the refused free spin is still there once the connection is back.
		PlayerPrefs.SetString ("spin_dt", DateTime.Now.AddDays (-2).ToString ());
		// Moving the stored spin date two days back makes the free spin due again, and going
		// offline then gets it refused.
		Application.internetReachability = NetworkReachability.NotReachable;
		Host.Tap ("main_menu/btn_luckyspin");
		Host.Tap ("luckyspin/btn_spinfree");
		Assert.Equal (Loc ("@no_internet_lucky_spin"), Status ());
		// last_won_idx stays at 0, because the refused spin takes nothing from the queue.
		Assert.Equal (0, PlayerPrefs.GetInt ("last_won_idx"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Tap ("luckyspin/btn_back");
		Host.Tap ("main_menu/btn_luckyspin");
		// Back online, reopening the wheel shows that the free spin is still available.
		Assert.True (Active ("luckyspin/btn_spinfree"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void MapBuysTheNextDistrictAndPlaysIt ()
	{
		TestWorld.Boot (("gems", 15), ("hearts", 1), ("district_opened_2", 1));
		Host.Tap ("main_menu/btn_openmapmenu");
		// District 2 is open and playable, and 3 is the next one for sale at 20 gems. Districts 4
		// and 5 stay locked, with a disabled buy button.
		Assert.True (Active ("map/district_2/btn_play"));
		Assert.Equal ("20", Text ("map/district_3/btn_buy/price"));
		Assert.True (Active ("map/district_4/padlock") && Active ("map/district_5/padlock"));
		Assert.True (TestWorld.Find<MenuButton> ("map/district_4/btn_buy").disabled);

		// Too few gems: the buy-gems popup, whose shop comes back to the map.
		Host.Tap ("map/district_3/btn_buy");
		// 15 gems is below the price of 20, so the buy is refused and the gems are unchanged.
		Assert.Equal (15, PlayerPrefsM.gems);
		Host.Tap ("popup_gem/btn_shop");
		Assert.True (Active ("shop/shop_gems"));
		// The paid answer lets the gem pack pay out 10 gems, taking 15 to 25. It is switched off
		// again straight after so that later purchases are not paid.
		Billing.BillingStore.AnswerPaidForTest (true);
		Host.Tap ("shop/shop_gems/btn_pack_1");
		Billing.BillingStore.AnswerPaidForTest (false);
		Assert.Equal (25, PlayerPrefsM.gems);
		// Here the shop's Back goes to the map, which the next tap on the district 3 button needs.
		Host.Tap ("shop/btn_back");

		Host.Tap ("map/district_3/btn_buy");
		// Buying takes 20 of the 25 gems, leaving 5, and starting the district uses the single
		// heart.
		Assert.Equal ((5, 0), (PlayerPrefsM.gems, PlayerPrefsM.hearts));
		Assert.Equal (1, PlayerPrefs.GetInt ("district_opened_3"));
		Assert.Equal (Scenes.DISTRICT + 3, PlayerPrefs.GetString ("next_level_str"));
		// The scene load is delayed, so three seconds are run before the loaded level is checked.
		EngineHost.Run (3f);
		Assert.Equal (Scenes.DISTRICT + 3, Application.loadedLevelName);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void DailyBonusOncePerWorldDay ()
	{
		TestWorld.Boot ();
		// The game started offline: the world time is not known.
		Application.internetReachability = NetworkReachability.NotReachable;
		// The server time is set 3 days (259200 seconds) ahead of the local clock, which later
		// shows as a gap of about 72 hours.
		Stubs.Server.GameServer.timeOffsetSeconds = 3 * 86400;
		// Destroying UnbiasedTime and reloading scene 0 makes it start again while offline, so its
		// time stays DateTime.MinValue.
		UnityEngine.Object.Destroy (UnbiasedTime.Instance.gameObject);
		EngineHost.LoadScene (0);
		EngineHost.Run (1.5f);
		Assert.Equal (DateTime.MinValue, UnbiasedTime.Instance.Now ());
		Host.Tap ("main_menu/btn_getdailybonus");
		Assert.Equal (Loc ("@no_internet_daily_reward"), Status ());
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Tap ("main_menu/btn_getdailybonus");
		// Back online, the first tap starts a time sync instead of paying.
		Assert.Equal (Loc ("@time_is_syncing_with_server"), Status ());

		// Ten seconds let the sync finish, and the bonus is then judged by the server's day, 72
		// hours ahead.
		EngineHost.Run (10f);
		Assert.InRange ((UnbiasedTime.Instance.Now () - DateTime.Now).TotalHours, 71.9, 72.1);
		Host.Tap ("main_menu/btn_getdailybonus");
		Assert.False (Active ("main_menu"));
		Assert.Equal ("500", Text ("menu_reward/items/txt"));
		Host.Tap ("menu_reward/btn_collect");
		Assert.Equal (500, PlayerPrefsM.coins);
		Assert.True (Active ("main_menu"));

		Host.Tap ("main_menu/btn_getdailybonus");
		// A second tap on the same world day is refused and the coins stay at 500.
		Assert.Equal (Loc ("@daily_bonus_taken"), Status ());
		Assert.True (Active ("main_menu"));
		Assert.Equal (500, PlayerPrefsM.coins);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void RateMeShownWhenAskedStarsChooseStoreOrMail ()
	{
		// A stored show_rate_me makes the rating popup open at boot in place of the menu, with
		// four stars preselected.
		TestWorld.Boot (("show_rate_me", 1));
		Assert.False (Active ("main_menu"));
		Assert.True (Active ("rate_me(Clone)/btn_star_4/star"));
		Assert.False (Active ("rate_me(Clone)/btn_star_5/star"));
		Host.Tap ("rate_me(Clone)/btn_star_2");
		Assert.False (Active ("rate_me(Clone)/btn_star_3/star"));
		Host.Tap ("rate_me(Clone)/btn_rate");
		// A low rating opens a mail whose text begins with Constants.EMAIL_LOW_RATE_ME, and no URL
		// is opened.
		Assert.StartsWith (Constants.EMAIL_LOW_RATE_ME, AndroidSocialGate.lastShown);
		Assert.Null (Application.lastOpenedURL);
		Host.Tap ("rate_me(Clone)/btn_star_5");
		Host.Tap ("rate_me(Clone)/btn_rate");
		// Five stars open the store page and mark the game as rated.
		Assert.Equal (Constants.RATE_APP_URL, Application.lastOpenedURL);
		Assert.Equal (1, PlayerPrefs.GetInt ("rated"));

		Host.Tap ("rate_me(Clone)/btn_back");
		Assert.True (Active ("main_menu"));
		Assert.False (Active ("rate_me(Clone)"));
		// Back closes the popup and clears show_rate_me so that it doesn't open again.
		Assert.Equal (0, PlayerPrefs.GetInt ("show_rate_me"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ResetAllClearsTheProgress ()
	{
		// Rank 2, mission 0 collected and 9 handed out
		TestWorld.Boot (("gems", 5), ("best_score", 100), ("district_opened_2", 1), ("collected_stars", 3),
			("biggest_mission_idx", 9), ("mission_state_0", 3));
		Host.Tap ("main_menu/btn_resetall");
		Assert.Equal (0, PlayerPrefsM.gems);
		// Reset deletes the stored keys rather than zeroing them, and the best-score label is
		// refreshed at once.
		Assert.False (PlayerPrefs.HasKey ("best_score") || PlayerPrefs.HasKey ("district_opened_2"));
		Assert.Equal ("0", Text ("main_menu/txt_bestscore"));
		// The missions start over too
		Host.Tap ("main_menu/btn_showmissions");
		// The missions are handed out again from the start: rank 1, mission 0 in the first slot,
		// no stars, and three missions handed out.
		Assert.Equal ("1", Text ("missions/rank"));
		Assert.Equal (Loc ("@mission0"), Text ("missions/mission_1/uncomp/text"));
		Assert.Equal (0, PlayerPrefs.GetInt ("collected_stars"));
		Assert.Equal (3, PlayerPrefs.GetInt ("biggest_mission_idx"));
	}

	// Rules

	[Fact]
	public void MissionSlotsRefillAndStatesChange ()
	{
		TestWorld.Boot ();
		MissionManager ms = MissionManager.Instance;
		// A fresh game hands out missions 0, 1 and 2 to the three slots, and the next one, 3, is
		// inactive.
		Assert.Equal (new[] { 0, 1, 2 }, new[] { ms.GetMissionLine (0), ms.GetMissionLine (1), ms.GetMissionLine (2) });
		Assert.Equal (MissionManager.STATE_INACTIVE, ms.getMissionState (3));

		// Counts are capped, so adding 20000 to mission 1 finishes it at 10000. Counts added to an
		// inactive mission are dropped.
		ms.AddMissionCnt (1, 20000);
		Assert.Equal (MissionManager.STATE_FINISHED, ms.getMissionState (1));
		Assert.Equal (10000, ms.getMissionCnt (1));
		ms.AddMissionCnt (3, 5);
		Assert.Equal (0, ms.getMissionCnt (3));

		// Collecting frees slot 1, which takes the next mission, 3, and activates it.
		ms.CollectMission (1);
		Assert.Equal (MissionManager.STATE_COLLECTED, ms.getMissionState (1));
		Assert.Equal (MissionManager.STATE_ACTIVE, ms.getMissionState (3));
		Assert.Equal (new[] { 0, 3, 2 }, new[] { ms.GetMissionLine (0), ms.GetMissionLine (1), ms.GetMissionLine (2) });
		// Skipping also frees its slot, which takes mission 4. Collecting and skipping each add a
		// star, giving 2, and the skipped state is saved at once.
		ms.SkipMission (0);
		Assert.Equal (MissionManager.STATE_SKIPPED, ms.getMissionState (0));
		Assert.Equal (4, ms.GetMissionLine (0));
		Assert.Equal (2, ms.getCollectedStars ());
		Assert.Equal (MissionManager.STATE_SKIPPED, PlayerPrefs.GetInt ("mission_state_0"));
		// biggest_mission_idx counts the missions handed out: 0 to 4 gives 5.
		Assert.Equal (5, PlayerPrefs.GetInt ("biggest_mission_idx"));

		// Late game: the top-up at launch draws from 57..76 and leaves finished and active ones be.
		TestWorld.Boot (("biggest_mission_idx", 77), ("mission_state_71", 2), ("mission_cnt_71", 10),
			("mission_state_72", 1), ("mission_cnt_72", 2));
		// A second Boot gives a new manager, so the instance is read again before the checks.
		ms = MissionManager.Instance;
		Assert.Equal ((2, 10, 2), (ms.getMissionState (71), ms.getMissionCnt (71), ms.getMissionCnt (72)));
	}

	[Fact]
	public void WheelQueueIsBuiltOnceSavedAndReadBackInOrder ()
	{
		TestWorld.Boot ();
		Host.Tap ("main_menu/btn_luckyspin");
		// Opening the wheel builds the queue and stores it as comma-separated sector numbers.
		string queue = PlayerPrefs.GetString ("queued_rewards_str");
		string[] q = queue.Split (',');
		Assert.Equal (100, q.Length);
		// The expected counts per sector add up to 100, the queue length, and each sector may be
		// off by one either way.
		int[] weights = { 3, 10, 10, 10, 3, 10, 4, 10, 10, 10, 10, 10 };
		for (int sector = 0; sector < 12; sector++)
			Assert.InRange (Array.FindAll (q, e => e == sector.ToString ()).Length, weights [sector] - 1, weights [sector] + 1);

		// A new start reads the saved queue and goes on after the saved index.
		PlayerPrefs.SetInt ("last_won_idx", 41);
		// Save writes the index before the restart reads the saved prefs.
		PlayerPrefs.Save ();
		Host.Start (TestWorld.Prefs, false);
		Host.Tap ("main_menu/btn_luckyspin");
		Assert.Equal (queue, PlayerPrefs.GetString ("queued_rewards_str"));
		Host.Tap ("luckyspin/btn_spinfree");
		EngineHost.Run (25f);
		// The spin takes the entry after the saved 41, which is index 42, and the lose menu shows
		// exactly when that entry is sector 3.
		Assert.Equal (42, PlayerPrefs.GetInt ("last_won_idx"));
		Assert.Equal (q [42] == "3", Active ("luckyspin/loose_menu"));
	}
}
