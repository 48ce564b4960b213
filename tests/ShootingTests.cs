/*
 * Drives the shooting stages end to end through the test host: each test boots the game with
 * chosen saved preferences, starts a run, lays a gate piece or the finale just ahead of the player
 * and steps frames until the player enters the shooting stage. FramesUntil returns the position
 * from just before the switch, and AssertBackAt later checks the player comes back near it with no
 * shooting objects left. WinFinale and LoseFinale are shared endings that later tests build on to
 * check the unlock, continue-for-gems and diploma flows.
 */
using UnityEngine;
using Xunit;

public class ShootingTests
{
	// Boots with the tutorial done, a heart and gems enough, plays district 1 (or opens the menu's
	// map and plays that district) and starts the run.
	static Player StartRun (int district, params (string, int)[] prefs)
	{
		// The caller's prefs come first and the fixed run prefs after them in the one array passed
		// to Boot.
		TestWorld.Boot (System.Linq.Enumerable.ToArray (System.Linq.Enumerable.Concat (prefs,
			new[] { ("hearts", 1), ("tutorial_finished", 1), ("gems", 3) })));
		// District 1 is played straight from the main menu; any other district goes through the
		// map, so it needs its district_opened pref set by the caller.
		if (district > 1) {
			Host.Tap ("main_menu/btn_openmapmenu");
			Host.Tap ("menu/map/district_" + district + "/btn_play");
		} else {
			Host.Tap ("main_menu/btn_play");
		}
		// Four seconds lets the district scene load before the run-start panel is tapped.
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		return Player.Instance;
	}

	// Lays the scene's gate piece or finale so that its gate or coin is just ahead of the player.
	static void Ahead (GameObject piece, float at)
	{
		// The piece's origin goes (3 - at) units along x from the player: at = 15 puts it 12 units
		// behind him, at = 5 puts it 2 units behind.
		Object.Instantiate (piece, Player.Instance.transform.position + new Vector3 (3 - at, 0, 0), Quaternion.identity);
	}

	/// <summary>
	/// Null when the scene's piece list has no piece of that name.
	/// </summary>
	static GameObject GatePiece => System.Array.Find (Game.Instance.pieces, g => g.name == "piece_gate");

	// Runs frames until the player is in (or out of) the shooting stage; gives where he was just before.
	static Vector3 FramesUntil (bool shooting)
	{
		Vector3 before = Player.Instance.transform.position;
		// Capped at 1500 frames, after which the assert below fails. The position is recorded
		// before each frame, so the value returned is from the last frame before the switch, or
		// the current position if he is already in that state.
		for (int i = 0; i < 1500 && Player.Instance.shooting_mode != shooting; i++) {
			before = Player.Instance.transform.position;
			EngineHost.Frame ();
		}
		Assert.Equal (shooting, Player.Instance.shooting_mode);
		return before;
	}

	static void AssertBackAt (Vector3 entry)
	{
		Vector3 pos = Player.Instance.transform.position;
		// He must come back level with the entry point or up to 2 units ahead of it, and within 1
		// unit of its height.
		Assert.InRange (pos.x - entry.x, 0f, 2f);
		Assert.InRange (pos.y - entry.y, -1f, 1f);
		Assert.Empty (Game.Instance.shoot_objects);
	}

	// Wins the finale: waits for the boss group to be shot down, then for the result window.
	static void WinFinale (Player p)
	{
		Ahead (Game.Instance.finale, 5);
		FramesUntil (true);
		// Polls in quarter seconds for at most 25 seconds of game time.
		for (int i = 0; i < 100 && !p.bosswilldown; i++)
			EngineHost.Run (0.25f);
		Assert.True (p.bosswilldown && p.shooting_mode);
		// Four more seconds let the boss fall and the stage close, leaving shooting mode.
		EngineHost.Run (4f);
		Assert.True (p.bossdown && !p.shooting_mode);
		Host.Find ("GUICamera/game_result");
	}

	// Loses the finale: the shield takes the first hit, the second takes the last life.
	static void LoseFinale (Player p)
	{
		Ahead (Game.Instance.finale, 5);
		FramesUntil (true);
		p.EnemyBulletHit ();
		// The 1.2-second wait outlasts the shield, so the second hit takes the life.
		EngineHost.Run (1.2f);
		p.EnemyBulletHit ();
		EngineHost.Run (2.5f);
		Assert.True (p.lost_final_shooting && p.isGameEnded);
	}

	[Fact]
	public void GateStageShootsTheEnemiesAndTheExitGateLeadsBackToTheSavedPlace ()
	{
		// mission_state_7 is set so that shooting the enemies counts toward mission 7.
		Player p = StartRun (1, ("mission_state_7", 1));
		Ahead (GatePiece, 15);
		Vector3 entry = FramesUntil (true);
		Assert.Equal (3, p.lives);
		Assert.True (p.isShield ());
		Assert.Equal (Player.SHOOT_OFFSET_Y, p.transform.position.y, 0);
		// The level's groups (one for gate 1), a weapon power-up and the exit gate
		Assert.Equal (3, Game.Instance.shoot_objects.Count);
		ShootingEnemiesGroup group = Object.FindObjectOfType<ShootingEnemiesGroup> ();
		Assert.Equal (2, group.GetComponentsInChildren<Enemy> ().Length);

		EngineHost.Run (6.5f);
		Assert.Null (ShootingEnemiesGroup.current);
		Assert.Empty (group.GetComponentsInChildren<Enemy> ());
		// Two enemies shot down give a mission count of 2.
		Assert.Equal (2, MissionManager.Instance.getMissionCnt (7));

		FramesUntil (false);
		AssertBackAt (entry);
		// The exit gate leaves him with no lives, yet he stays alive in the run.
		Assert.Equal (0, p.lives);
		EngineHost.Run (1f);
		Assert.False (p.isDead);
		Assert.True (Hud.Instance.distance_to_finish_go.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ThreeLivesLostEndTheGateStageBackAtTheSavedPlace ()
	{
		Player p = StartRun (1);
		Ahead (GatePiece, 15);
		Vector3 entry = FramesUntil (true);
		// The shield takes the first hit and lasts one more second
		p.EnemyBulletHit ();
		Assert.False (p.isDead);
		EngineHost.Run (1.2f);
		Assert.False (p.isShield ());
		// Lives start at 3, so the first pass hits him down to 2 and the second down to 1, each
		// equal to the loop counter.
		for (int lives = 2; lives > 0; lives--) {
			p.EnemyBulletHit ();
			Assert.True (p.isDead);
			Assert.Equal (lives, p.lives);
			// The death plays out and the player comes back, blinking a while
			EngineHost.Run (2f);
			Assert.False (p.isDead);
			// A hit while he is still blinking after coming back costs no life.
			p.EnemyBulletHit ();
			Assert.Equal (lives, p.lives);
			EngineHost.Run (2f);
		}
		// The last life lost ends the stage rather than the run.
		p.EnemyBulletHit ();
		Assert.Equal (0, p.lives);
		FramesUntil (false);
		AssertBackAt (entry);
		Assert.False (p.isDead || p.isGameEnded);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void WeaponPowerupLastsItsSecondsThenItsMinishopSellsItAgain ()
	{
		Player p = StartRun (1, ("coins", 600));
		Ahead (Game.Instance.finale, 5);
		FramesUntil (true);
		// The first weapon power-up is dropped right on the player so that he picks it up.
		Object.Instantiate (Game.Instance.shoot_powerups [0], p.transform.position, Quaternion.identity);
		EngineHost.Run (2f);
		Assert.True (p.fireeffect [1].activeSelf);
		// About 10.5 seconds after the drop the normal fire effect is back on.
		EngineHost.Run (8.5f);
		Assert.True (p.fireeffect [0].activeSelf);
		Assert.True (Hud.Instance.minishop_weapon2.activeSelf);
		Host.Tap ("GUICamera/minishop_weapon2/btn_buy");
		// Buying from the minishop takes the 600 coins down to 100, so the weapon costs 500.
		Assert.Equal (100, PlayerPrefs.GetInt ("coins"));
		Assert.True (p.fireeffect [1].activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void FinaleWonOpensTheNextDistrictAndTheMapPlaysIt ()
	{
		Player p = StartRun (1);
		WinFinale (p);
		Assert.Equal (1, PlayerPrefs.GetInt ("district_won_1"));
		Assert.Equal (1, PlayerPrefs.GetInt ("district_opened_2"));
		// The won popup's title is the localized name of the district just won.
		Assert.Equal (TextManager.Instance.GetLoc ("@district_1"), TestWorld.Find<TextMesh> ("GUICamera/shooting_won/top_text").text);
		Host.Tap ("GUICamera/shooting_won/btn_close");
		Assert.Null (GameObject.Find ("GUICamera/shooting_won"));

		Host.Tap ("GUICamera/game_result/btn_ready");
		// Only district 2 was opened, so the map shows no play button for district 3.
		Assert.Null (GameObject.Find ("GUICamera/map(Clone)/district_3/btn_play"));
		Host.Tap ("GUICamera/map(Clone)/district_2/btn_play");
		EngineHost.Run (2f);
		Assert.Equal (Scenes.DISTRICT + 2, Application.loadedLevelName);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void FinaleLostOffersTheNextDistrictForGemsAtTheDiscount ()
	{
		Player p = StartRun (1);
		Ahead (Game.Instance.finale, 5);
		FramesUntil (true);
		// In the finale he has a single life, and the three gems from boot read as 4 by this
		// point.
		Assert.Equal (1, p.lives);
		Assert.Equal (4, PlayerPrefsM.gems);
		p.EnemyBulletHit ();
		EngineHost.Run (1.2f);
		p.EnemyBulletHit ();
		Assert.True (p.lost_final_shooting);
		EngineHost.Run (2.5f);
		Assert.True (p.isGameEnded);
		Assert.Equal (0, PlayerPrefs.GetInt ("district_won_1"));
		// Continuing into the next district costs 5 gems.
		Assert.Equal ("5", TestWorld.Find<TextMesh> ("GUICamera/shooting_lost/btn_continue/price").text);

		// Four gems are not enough: the buy-gems popup opens over it
		Host.Tap ("GUICamera/shooting_lost/btn_continue");
		Assert.True (Hud.Instance.pop_buygem.activeSelf);
		Assert.Equal (0, PlayerPrefs.GetInt ("district_opened_2"));
		Host.Tap ("GUICamera/pop_buygem/btn_back");
		// Two more gems make 6, and paying 5 leaves 1.
		ShopManager.ModGems (2);
		Host.Tap ("GUICamera/shooting_lost/btn_continue");
		Assert.Equal (1, PlayerPrefs.GetInt ("district_opened_2"));
		Assert.Equal (1, PlayerPrefsM.gems);
		Assert.Null (GameObject.Find ("GUICamera/shooting_lost"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void LostFinaleStaysLostWhileItsPopupIsUp ()
	{
		Player p = StartRun (1);
		LoseFinale (p);
		// Thirty seconds of play must not turn the loss into a win.
		EngineHost.Run (30f);
		Assert.False (p.shooting_mode || p.bossdown);
		Assert.Equal (0, PlayerPrefs.GetInt ("district_won_1"));
		Host.Find ("GUICamera/shooting_lost");
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void LostFinaleOfDistrictFiveSaysDistrictOneIsOpen ()
	{
		Player p = StartRun (5, ("district_opened_5", 1));
		LoseFinale (p);
		Assert.Equal (TextManager.Instance.GetLoc ("@lost_text_next_district_opened"), TestWorld.Find<TextMesh> ("GUICamera/shooting_lost/middle_text").text);
		Host.Tap ("GUICamera/shooting_lost/btn_continue");
		// Continuing opens no district_opened_1 pref.
		Assert.Equal (0, PlayerPrefs.GetInt ("district_opened_1"));
		Assert.Null (GameObject.Find ("GUICamera/shooting_lost"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void FinaleFlownPastIsLaidAgainAhead ()
	{
		Player p = StartRun (1);
		// A level 100 units long lets fly mode carry the player 30 units past its end.
		Game.Instance.length = 100;
		float end = p.transform.position.x + 100;
		while (p.transform.position.x < end + 30) {
			p.LaunchFlyMode ();
			EngineHost.Frame ();
		}
		Assert.False (p.shooting_mode);
		FramesUntil (true);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AllFiveDistrictsWonShowTheDiplomaOnce ()
	{
		Player p = StartRun (5, ("district_won_1", 1), ("district_won_2", 1), ("district_won_3", 1), ("district_won_4", 1),
			("district_opened_2", 1), ("district_opened_3", 1), ("district_opened_4", 1), ("district_opened_5", 1));
		// With every earlier district won, district 5 is the current level.
		Assert.Equal (5, p.CurrentLvl);
		WinFinale (p);
		Host.Find ("GUICamera/diploma(Clone)");
		Assert.Null (GameObject.Find ("GUICamera/shooting_won"));
		// The diploma_shown pref keeps the diploma from coming back on later wins.
		Assert.Equal (1, PlayerPrefs.GetInt ("diploma_shown"));

		// Played again from the map, the district's win shows the won popup only
		Host.Tap ("GUICamera/game_result/btn_ready");
		Host.Tap ("GUICamera/map(Clone)/district_5/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		WinFinale (Player.Instance);
		Assert.Null (GameObject.Find ("GUICamera/diploma(Clone)"));
		Host.Find ("GUICamera/shooting_won");
		Assert.Equal (0, Debug.errorCount);
	}
}
