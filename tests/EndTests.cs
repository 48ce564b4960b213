/*
 * Checks the end of a run: a second chance that revives once, the result window that counts up the
 * total and pays gold, and continuing by spending a key or watching a video. Run boots with the
 * given prefs plus a heart, the finished tutorial and 3 gems, goes from the menu into district 1
 * and starts running. Die sends the player a death message and waits 2.5 engine seconds for the
 * death to play out. Every test also requires that no error was logged.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class EndTests
{
	// Boots with the prefs (tutorial done, a heart, gems enough), plays district 1 and starts the run.
	// The ads stand-in and the menu's remove-ads flag are statics other tests leave set.
	static Player Run (params (string, int)[] prefs)
	{
		TestWorld.Boot (System.Linq.Enumerable.ToArray (System.Linq.Enumerable.Concat (prefs,
			new[] { ("hearts", 1), ("tutorial_finished", 1), ("gems", 3) })));
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		return Player.Instance;
	}

	// Dies (on an enemy, or stuck as the jam kills) and lets the death play out.
	static void Die (string death = "EnemyDead")
	{
		Host.Find ("Player").SendMessage (death);
		EngineHost.Run (2.5f);
	}

	[Fact]
	public void SecondChanceRevivesOnceAndCountsTheMission ()
	{
		// Mission 3 starts in state 1, so using the second chance finishes it.
		Player p = Run (("mission_state_3", 1));
		Application.internetReachability = NetworkReachability.NotReachable;
		p.haveSecondChance = true;
		Die ();
		Assert.False (Hud.Instance.menu_key.btn_key.activeSelf);
		Host.Tap ("GUICamera/menu_key/btn_second_chance");
		Assert.False (p.isDead);
		Assert.False (p.haveSecondChance);
		Assert.Equal (MissionManager.STATE_FINISHED, MissionManager.Instance.getMissionState (3));

		EngineHost.Run (1f);
		// The second chance is used up, so this death ends the game and hides the continue menu.
		Die ("PlayDeadAnim");
		Assert.False (Hud.Instance.menu_key.gameObject.activeSelf);
		Assert.True (p.isGameEnded);
		Host.Find ("GUICamera/game_result");
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ResultCountsUpPaysGoldStoresTheBestAndReadyGoesToTheMenu ()
	{
		Player p = Run (("coins", 100), ("best_score", 500));
		Application.internetReachability = NetworkReachability.NotReachable;
		p.score = 2000;
		p.bonus = 5;
		Die ();
		// The total is bonus × 10 + metres × 10 + score; for example, 30 m gives 50 + 300 + 2000 =
		// 2350, paying 23 gold and raising the coins to 123.
		int total = 5 * 10 + (int)p.distance * 10 + 2000;
		Assert.True (p.isGameEnded && p.menumode);
		// The result window is placed under the HUD.
		Assert.Equal (Hud.Instance.transform, MenuResult.Instance.transform.parent);
		EngineHost.Run (3f);
		MenuResult r = MenuResult.Instance;
		Assert.Equal (total, r.allscore);
		Assert.Equal (TextManager.Instance.FormatNum (total), r.txt_score.text);
		Assert.Equal ((total / 100).ToString (), r.txt_gold.text);
		Assert.Equal (100 + total / 100, PlayerPrefsM.coins);
		// The saved best of 500 is replaced because the total is higher.
		Assert.Equal (total, PlayerPrefs.GetInt ("best_score"));
		Assert.Equal (TextManager.Instance.FormatNum (total), TestWorld.Find<TextMesh> ("game_result/new_record/param_final_score").text);

		Host.Tap ("game_result/btn_ready");
		EngineHost.Run (1f);
		Assert.Equal (1, Application.loadedLevel);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void KeyContinueSpendsTheKey ()
	{
		Player p = Run (("key", 2));
		Die ();
		Host.Tap ("GUICamera/menu_key/btn_key");
		Assert.False (p.isDead);
		// Continuing with a key spends one of the 2.
		Assert.Equal (1, PlayerPrefs.GetInt ("key"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void VideoContinueRevivesThroughTheAds ()
	{
		Player p = Run ();
		Die ();
		// The count is read here because the static counter keeps what earlier tests have shown.
		int shown = Advertisement.shownCount;
		Host.Tap ("GUICamera/menu_key/btn_video");
		EngineHost.Run (1f);
		Assert.Equal (shown + 1, Advertisement.shownCount);
		Assert.False (p.isDead);
		// After the video, time runs at normal speed again.
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (0, Debug.errorCount);
	}
}
