/*
 * Plays the district scenes. Each test boots with saved values, starts district 1 from the menu,
 * and either stays at the run-start panel or starts the run. It then drives the game through taps,
 * held keys and axes, simulated time, and direct calls on Player and the managers. Checks read
 * Hud, Player and the saved prefs, and Time.timeScale shows when a panel has stopped the game.
 * Most tests end by checking Debug.errorCount.
 */
using UnityEngine;
using Xunit;

public class RunTests
{
	// Boots with the tutorial done and enough gems (no gives-gems popup), plays district 1 and
	// waits at the run-start panel. The ads statics are left set by other tests.
	static Player StartDistrict (params (string, int)[] prefs)
	{
		// The caller's pairs come after the three defaults. The wheel test's ("gems", 0) relies on
		// the later pair winning over the default of 3.
		TestWorld.Boot (System.Linq.Enumerable.ToArray (System.Linq.Enumerable.Concat (
			new[] { ("hearts", 1), ("tutorial_finished", 1), ("gems", 3) }, prefs)));
		Host.Tap ("main_menu/btn_play");
		// Four seconds let the district scene load and its run-start panel appear.
		EngineHost.Run (4f);
		return Player.Instance;
	}

	static Player StartRun (params (string, int)[] prefs)
	{
		Player p = StartDistrict (prefs);
		Host.Tap ("GUICamera/lets_run/btn_run");
		return p;
	}

	[Fact]
	public void LetsRunStartsTheRun ()
	{
		Player p = StartDistrict ();
		EngineHost.Run (1f);
		// Until Run is tapped, the player waits in menu mode at distance 0.
		Assert.True (p.menumode);
		Assert.Equal (0f, p.distance);
		Host.Tap ("GUICamera/lets_run/btn_run");
		Assert.False (p.menumode);
		Assert.False (Hud.Instance.lets_run.activeSelf);
		// Starting the run hides the panel and shows the challenge display.
		Assert.True (ChallengeManager.Instance.challengeAspect.activeSelf);
		EngineHost.Run (1f);
		Assert.True (p.distance > 10);
		// The to-finish label shows the level length minus the distance, cut to an int and
		// formatted.
		Assert.Equal (TextManager.Instance.FormatNum ((int)(Game.Instance.length - p.distance)), Hud.Instance.txt_to_finish.text);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void LuckyWheelPaysItsPrizeAndItsBackStartsTheRunAndTopsUpTheGems ()
	{
		Player p = StartDistrict (("gems", 0), ("coins", 100));
		// The wheel stops on its stored queue's first sector: 1 wins 300 coins.
		PlayerPrefs.SetString ("queued_rewards_str", "1");
		Host.Tap ("GUICamera/lets_run/btn_luckywheel");
		// The wheel takes the place of the run-start panel.
		Assert.False (Hud.Instance.lets_run.activeSelf);
		Host.Tap ("GUICamera/luckywheel/btn_spinfree");
		EngineHost.Run (25f);
		Assert.Equal ("300", Hud.Instance.menu_reward.txt.text);
		Host.Tap ("GUICamera/menu_reward/btn_collect");
		// 100 coins plus the 300 won make 400.
		Assert.Equal (400, PlayerPrefsM.coins);
		Assert.False (Hud.Instance.menu_reward.gameObject.activeSelf);
		Host.Tap ("GUICamera/luckywheel/btn_back");
		// Back from the wheel starts the run. With 0 gems, a top-up to 3 shows the +3 popup, which
		// stops time until it is closed.
		Assert.False (p.menumode);
		Assert.Equal (3, PlayerPrefs.GetInt ("gems"));
		Assert.Equal ("+3", Hud.Instance.gives_gems_text.text);
		Assert.Equal (0f, Time.timeScale);
		Host.Tap ("GUICamera/gives_gems/btn_close");
		Assert.Equal (1f, Time.timeScale);
		Assert.False (Hud.Instance.gives_gems_popup.activeSelf);
		Assert.True (p.distance > 0);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BoosterShotWithoutCoinsOpensTheShopWhoseBackBringsBackLetsRun ()
	{
		Player p = StartRun (("Player_shots", 0), ("coins", 100), ("gems", 20));
		EngineHost.Run (1f);
		// With no shots and only 100 coins, shooting can't buy a shot and opens the buy-gold
		// popup.
		Host.Tap ("GUICamera/controls/shoot_right");
		Host.Tap ("GUICamera/popup_gold/btn_shop");
		// The shop's Back returns to the run-start panel.
		Host.Tap ("GUICamera/shop/btn_back");
		// The shop stopped the time; the wheel opened from the run-start panel still turns and pays.
		PlayerPrefs.SetString ("queued_rewards_str", "1");
		Host.Tap ("GUICamera/lets_run/btn_luckywheel");
		Host.Tap ("GUICamera/luckywheel/btn_spinfree");
		EngineHost.Run (25f);
		Host.Tap ("GUICamera/menu_reward/btn_collect");
		// The wheel pays 300 as before: 100 + 300 = 400.
		Assert.Equal (400, PlayerPrefsM.coins);
		Host.Tap ("GUICamera/luckywheel/btn_back");
		Assert.Equal (1f, Time.timeScale);
		// The run goes on: a shot bought with 250 coins, then too few coins again.
		Host.Tap ("GUICamera/controls/shoot_right");
		EngineHost.Run (1f);
		// After the 250 spent, the remaining 150 coins can't buy another shot, so the popup opens
		// again.
		Host.Tap ("GUICamera/controls/shoot_right");
		Host.Tap ("GUICamera/popup_gold/btn_shop");
		Host.Tap ("GUICamera/shop/shop_coins/btn_pack_1");
		// The coin pack takes 5 of the 20 gems and adds 2500 to the 150 left, giving (15, 2650).
		Assert.Equal ((15, 2650), (PlayerPrefsM.gems, PlayerPrefsM.coins));
		Host.Tap ("GUICamera/shop/btn_back");
		// From the run, the shop's Back also lands on the run-start panel with time stopped, and
		// Run makes the player move again.
		Assert.True (Hud.Instance.lets_run.activeSelf);
		Assert.Equal (0f, Time.timeScale);
		float d = p.distance;
		Host.Tap ("GUICamera/lets_run/btn_run");
		Assert.True (p.distance > d);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void RunPicksUpCoinsAndAPowerUpThenDiesOnSpikes ()
	{
		Player p = StartRun ();
		EngineHost.Run (4.5f);
		// Five bronze coins and their group bonus of 10, then silver, gold, gold-hole, extra
		Assert.Equal (5 + 10 + 2 + 5 + 10 + 20, p.score);
		// The score label and the group-bonus label follow the same totals.
		Assert.Equal ("52", Hud.Instance.txt_score.text);
		Assert.Equal ("+10", Hud.Instance.bonus_group.text);
		Assert.True (CollectibleManager.Instance.pet.effect_coins.isPlaying);
		EngineHost.Run (2.5f);
		// A power-up picked up in the level turns the magnet on before the spikes kill the player.
		Assert.True (p.isMagnet ());
		Assert.False (p.isDead);
		EngineHost.Run (2.5f);
		Assert.True (p.isDead);
		// The background strips' tiles, laid again ahead as they scroll out, keep their spacing.
		FollowCamera fc = Object.FindObjectOfType<FollowCamera> ();
		// Each strip's width is its tile spacing, so sorted x positions must differ by that width
		// within 0.01.
		foreach (var (tiles, width) in new[] { (fc.back_prefab_bgs, 10.24f), (fc.mid_prefabs, 5.12f), (fc.fore_prefabs, 7.68f) }) {
			float[] x = System.Array.ConvertAll (tiles, t => t.transform.localPosition.x);
			System.Array.Sort (x);
			for (int i = 1; i < x.Length; i++)
				Assert.InRange (x [i] - x [i - 1], width - 0.01f, width + 0.01f);
		}
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void SpringLaunchesOverACarThatDrivesOnFromWhereItIs ()
	{
		Player p = StartRun ();
		// The objects piece laid at the player, its police car driving one way toward him
		Enemy car = Game.Instance.pieces [3].transform.Find ("police_car").GetComponent<Enemy> ();
		// The fields are set on the prefab before Instantiate, so the copy laid at the player gets
		// them: no loop, and an end point of (-1, 0, 0).
		car.can_move = true;
		car.looped = false;
		car.end_point = new Vector3 (-1, 0, 0);
		GameObject piece = (GameObject)Object.Instantiate (Game.Instance.pieces [3], new Vector3 (p.transform.position.x, 0, 0), Quaternion.identity);
		// Rising onto the spring, then falling on it
		Input.SetKey (KeyCode.Space, true);
		// A 0.08 s press gives a short rise, and the 0.6 s without it lets the player fall onto
		// the spring.
		EngineHost.Run (0.08f);
		Input.SetKey (KeyCode.Space, false);
		EngineHost.Run (0.6f);
		Assert.True (p.transform.position.y > 0);
		Vector3 at = piece.transform.Find ("police_car").localPosition;
		// The car must be left of x = 15 and still at its local height of -3.8.
		Assert.True (at.x < 15 && at.y == -3.8f);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void SaveCloudCatchesThePlayerAndPlaysOutItsGoing ()
	{
		Player p = StartRun ();
		// A save cloud laid under the falling player, as after a teleport
		Input.SetKey (KeyCode.Space, true);
		EngineHost.Run (0.5f);
		Input.SetKey (KeyCode.Space, false);
		EngineHost.Run (0.6f);
		// The cloud is laid 2 units ahead of and 1.5 below the falling player so that he lands on
		// it.
		GameObject cloud = (GameObject)Object.Instantiate (Game.Instance.save_cloud, p.transform.position + new Vector3 (2, -1.5f, 0), Quaternion.identity);
		// The effect is fetched now because the cloud object is gone by the end.
		ParticleSystem fx = cloud.GetComponent<FloatingPlatform> ().disappear_destroy;
		EngineHost.Run (0.3f);
		Assert.True (p.isGrounded);
		// 3 s after the landing it hides, its effect playing on until it is destroyed
		EngineHost.Run (3.2f);
		Assert.True (fx != null && fx.isPlaying);
		Assert.False (cloud.GetComponentInChildren<SpriteRenderer> ().enabled);
		EngineHost.Run (2f);
		// Unity's overloaded equality makes a destroyed object compare equal to null.
		Assert.True (cloud == null);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BoosterShotKillsAnEnemyAndCountsIt ()
	{
		Player p = StartRun (("Player_shots", 5), ("mission_state_7", 1));
		EngineHost.Run (1.5f);
		Host.Tap ("GUICamera/controls/shoot_right");
		// Five shots minus one leaves 4. The shot then kills the bacteria, counts 1 for active
		// mission 7, and leaves no bullet behind.
		Assert.Equal ("4", Hud.Instance.shoots.text);
		EngineHost.Run (1f);
		Assert.Null (GameObject.Find ("bacteria"));
		Assert.Equal (1, MissionManager.Instance.getMissionCnt (7));
		Assert.Empty (Object.FindObjectsOfType<Bullet> ());
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void PauseContinueRestartMenu ()
	{
		Player p = StartRun ();
		Host.Tap ("GUICamera/btn_pause");
		Assert.Equal (0f, Time.timeScale);
		Assert.True (Hud.Instance.pause_menu.activeSelf);
		float d = p.distance;
		EngineHost.Run (1f);
		// With timeScale at 0, a simulated second adds no distance.
		Assert.Equal (d, p.distance);
		Host.Tap ("GUICamera/pause/btn_continue");
		Assert.Equal (1f, Time.timeScale);
		Assert.False (Hud.Instance.pause_menu.activeSelf);
		Assert.True (p.distance > d);

		Host.Tap ("GUICamera/btn_pause");
		Host.Tap ("GUICamera/pause/btn_restart");
		EngineHost.Run (1.5f);
		// Restart reloads district 1, giving a new Player that waits in menu mode.
		Assert.NotEqual (p, Player.Instance);
		Assert.Equal (Scenes.DISTRICT + 1, Application.loadedLevelName);
		Assert.True (Player.Instance.menumode);

		Host.Tap ("GUICamera/btn_pause");
		Host.Tap ("GUICamera/pause/btn_menu");
		// Menu loads level 1 and restores timeScale to 1.
		Assert.Equal (1, Application.loadedLevel);
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void MinishopIsOfferedOnceAndBoughtWithCoins ()
	{
		Player p = StartRun (("coins", 600));
		Input.SetKey (KeyCode.Space, true); // flies over the level's enemies
		p.Pickup (Collectible.Collectables.POWERUP_MAGNET, 0);
		EngineHost.Run (5.2f);
		// 5.2 seconds outlast the magnet, after which its minishop offer appears.
		Assert.True (Hud.Instance.minishop_magnet.activeSelf);
		Assert.False (p.isMagnet ());
		Host.Tap ("GUICamera/minishop_magnet/btn_buy");
		// Buying costs 500 of the 600 coins.
		Assert.Equal (100, PlayerPrefs.GetInt ("coins"));
		Assert.False (Hud.Instance.minishop_magnet.activeSelf);
		Assert.True (p.isMagnet ());
		EngineHost.Run (6f);
		// After 6 s the bought magnet has ended, and the offer isn't shown again in this run.
		Assert.False (p.isMagnet ());
		Assert.False (p.isDead);
		Assert.False (Hud.Instance.minishop_magnet.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void PizzaScratchersOpenACardTryAgainAndApplyTheBoosters ()
	{
		Player p = StartDistrict (("coins", 1000));
		Host.Tap ("GUICamera/lets_run/btn_pizza");
		Assert.False (Hud.Instance.lets_run.activeSelf);
		MenuPizzaScratchers ps = Object.FindObjectOfType<MenuPizzaScratchers> ();
		// With the world's seed the prizes lie under cards 2 (shield), 3 (magnet) and 5
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/card_3/pizza");
		// Card 3 shows the magnet, and Try again costs 100 coins, taking 1000 to 900.
		Assert.Equal ("MAGNET", ps.prizeText.text);
		Assert.True (ps.tryAgainButton.activeSelf);
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/btn_try_again");
		Assert.Equal (900, PlayerPrefs.GetInt ("coins"));
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/card_2/pizza");
		Assert.Equal ("SHIELD", ps.prizeText.text);
		// Boosters won aren't applied until Back, which also starts the run.
		Assert.False (p.isMagnet () || p.isShield ());
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/btn_back");
		Assert.Null (Object.FindObjectOfType<MenuPizzaScratchers> ());
		Assert.False (p.menumode);
		Assert.True (ChallengeManager.Instance.challengeAspect.activeSelf);
		Assert.True (p.isMagnet () && p.isShield ());
		// With seed 9 a gem lies under card 4, besides magnet (1), shield (3) and lucky charm (5):
		// the gem is paid at once, and all three boosters on Back.
		Hud.Instance.ShowStartMenu ();
		// ShowStartMenu reopens the run-start panel, and the fixed seed decides where the prizes
		// lie.
		Random.InitState (9);
		Host.Tap ("GUICamera/lets_run/btn_pizza");
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/card_1/pizza");
		foreach (string card in new[] { "4", "3", "5" }) {
			Host.Tap ("GUICamera/pizza_scratchers(Clone)/btn_try_again");
			Host.Tap ("GUICamera/pizza_scratchers(Clone)/card_" + card + "/pizza");
		}
		// The gem is paid when its card opens, so 3 + 1 = 4 gems before Back; the lucky charm is
		// stored on Back.
		Assert.Equal (4, PlayerPrefs.GetInt ("gems"));
		Host.Tap ("GUICamera/pizza_scratchers(Clone)/btn_back");
		Assert.Equal (1, PlayerPrefs.GetInt ("lucky"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BothChallengesDonePayOnce ()
	{
		Player p = StartRun ();
		ChallengeManager cm = ChallengeManager.Instance;
		int score = p.score, gems = PlayerPrefs.GetInt ("gems");
		// Each round sends 25 of every challenge event. The first round completes all challenges
		// and pays, and the second must pay nothing more.
		for (int round = 0; round < 2; round++) {
			for (int i = 0; i < 25; i++) {
				cm.AddBacteriaDead ();
				cm.AddPickupPowerup ();
				cm.AddAvoidPoliceCar ();
				cm.AddAvoidSmokingPipes ();
				cm.AddReachMeters (100);
			}
			if (round == 0) {
				Assert.True (cm.isAllChallengeDone);
				Assert.True (p.score > score || PlayerPrefs.GetInt ("gems") > gems);
				score = p.score;
				gems = PlayerPrefs.GetInt ("gems");
			}
		}
		Assert.Equal (score, p.score);
		Assert.Equal (gems, PlayerPrefs.GetInt ("gems"));
		// The reward popup shows after half a second.
		EngineHost.Run (0.5f);
		Assert.True (cm.challengeRewardPopup.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void GamepadFliesAndShoots ()
	{
		Player p = StartRun (("Player_shots", 5));
		// A joystick name makes GamePadChecker report a connected pad, and Vertical flies the
		// player above 4.
		Input.joystickNames = new[] { "pad" };
		Input.SetAxis ("Vertical", 1);
		EngineHost.Run (1f);
		Assert.True (GamePadChecker.Instance.isConnected);
		Assert.True (p.transform.position.y > 4);
		Input.SetAxis ("Vertical", 0);
		// Holding Jump keeps the height.
		Input.SetButton ("Jump", true);
		EngineHost.Run (1f);
		Assert.True (p.transform.position.y > 4);
		Input.SetButton ("Fire", true);
		// One frame with Fire is one shot, taking 5 to 4.
		EngineHost.Frame ();
		Assert.Equal ("4", Hud.Instance.shoots.text);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void PickupRules ()
	{
		Player p = StartRun ();
		// Collectables 0 to 7 are the coins, and each adds its value to the score.
		int[] coins = { 1, 2, 5, 10, 20, 30, 50, 100 };
		for (int i = 0; i < coins.Length; i++) {
			int s = p.score;
			p.Pickup ((Collectible.Collectables)i, 0);
			Assert.Equal (s + coins [i], p.score);
		}
		p.Pickup (Collectible.Collectables.POWERUP_GIANT, 0);
		Assert.True (p.isGiant ());
		p.Pickup (Collectible.Collectables.POWERUP_GLIDE, 0);
		// Glide brings the magnet with it.
		Assert.True (p.isFly () && p.isMagnet ());
		p.Pickup (Collectible.Collectables.POWERUP_SHIELD, 0);
		Assert.True (p.isShield ());
		p.isDead = true;
		int dead = p.score;
		p.Pickup (Collectible.Collectables.COIN_GOLD, 0);
		// A dead player gets nothing from pickups.
		Assert.Equal (dead, p.score);
	}

	[Fact]
	public void ShieldAbsorbsOneHit ()
	{
		Player p = StartRun ();
		p.Pickup (Collectible.Collectables.POWERUP_SHIELD, 0);
		// The first hit takes the shield instead of the life. The shield is gone within 1.2 s, so
		// the second hit kills.
		p.EnemyDead ();
		Assert.False (p.isDead);
		EngineHost.Run (1.2f);
		Assert.False (p.isShield ());
		p.EnemyDead ();
		Assert.True (p.isDead);
	}

	[Fact]
	public void JamKillsAfterStuckTime ()
	{
		Player p = StartRun ();
		GameObject wall = new GameObject ("wall");
		wall.AddComponent<BoxCollider2D> ().size = new Vector2 (1, 10);
		// A 1 by 10 collider 2 units ahead blocks the run. Stuck behind it, the player is alive at
		// 1.4 s and dead by 1.9 s.
		wall.transform.position = p.transform.position + new Vector3 (2, 0, 0);
		EngineHost.Run (1.4f);
		Assert.False (p.isDead);
		EngineHost.Run (0.5f);
		Assert.True (p.isDead);
	}

	[Fact]
	public void MinishopQueueShowsOneAtATimeOnceARun ()
	{
		Player p = StartRun ();
		Input.SetKey (KeyCode.Space, true);
		p.Pickup (Collectible.Collectables.POWERUP_MAGNET, 0);
		p.Pickup (Collectible.Collectables.POWERUP_SHIELD, 0);
		// The hit spends the shield, so its offer comes first while the magnet's offer waits in
		// next_minishops.
		p.EnemyDead ();
		EngineHost.Run (5.2f);
		Assert.True (Hud.Instance.minishop_shield.activeSelf);
		Assert.False (Hud.Instance.minishop_magnet.activeSelf);
		// The shield offer closes after a while, and the queued magnet offer follows.
		EngineHost.Run (4.5f);
		Assert.False (Hud.Instance.minishop_shield.activeSelf);
		Assert.True (Hud.Instance.minishop_magnet.activeSelf);
		EngineHost.Run (5f);
		// A second magnet in the same run gets no new offer, and the queue ends empty.
		p.Pickup (Collectible.Collectables.POWERUP_MAGNET, 0);
		EngineHost.Run (5.5f);
		Assert.False (Hud.Instance.minishop_magnet.activeSelf);
		Assert.Empty (Hud.Instance.next_minishops);
	}
}
