/*
 * Plays the first, tutorial run of district 1 and checks it: eight checkpoints each pause time
 * until the right key or button is used, then the tutorial finishes and the run goes on into the
 * district's level. A second run skips the tutorial. Hold presses keys through the test input for
 * a tenth of a second of game time and then releases them.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// A first run (tutorial not finished) of district 1, running from the start.
	static Player StartTutorial (params (string, int)[] prefs)
	{
		// Here the fixed hearts and gems come first and the caller's prefs after them, the reverse
		// of ShootingTests.StartRun.
		TestWorld.Boot (System.Linq.Enumerable.ToArray (System.Linq.Enumerable.Concat (
			new[] { ("hearts", 2), ("gems", 3) }, prefs)));
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		return Player.Instance;
	}

	static void Hold (params KeyCode[] keys)
	{
		foreach (KeyCode k in keys)
			Input.SetKey (k, true);
		EngineHost.Run (0.1f);
		foreach (KeyCode k in keys)
			Input.SetKey (k, false);
	}

	[Fact]
	public void FirstRunMeetsEachCheckpointInOrderAndTheNextRunSkipsThem ()
	{
		Player p = StartTutorial ();
		Assert.True (Game.Instance.tutorial);
		Assert.False (Hud.Instance.gamebutton_Jet_right.gameObject.activeSelf);
		for (int i = 0; i < 8; i++) {
			// Each checkpoint pauses time, so frames run until timeScale reaches 0, for at most
			// 300 frames.
			for (int n = 0; Time.timeScale > 0 && n < 300; n++)
				EngineHost.Frame ();
			// Hints are named tutorial_text_00 to tutorial_text_07, one for each checkpoint.
			Transform hint = Hud.Instance.tutor_pops.transform.Find ("tutorial_text_0" + i);
			Assert.True (hint.gameObject.activeInHierarchy);
			// The hint reads as words, not as its @key
			Assert.DoesNotContain ("@", hint.GetComponent<TextMesh> ().text);
			float x = p.transform.position.x;
			EngineHost.Run (1.5f);
			Assert.Equal (0f, Time.timeScale);
			// While paused the player must not move at all, even over 1.5 seconds.
			Assert.Equal (x, p.transform.position.x);
			if (i == 0 || i == 2)
				Hold (KeyCode.Space);
			else if (i == 1)
				Hold (KeyCode.UpArrow);
			else if (i < 5) {
				// These steps teach both jetpack buttons at once
				Hold (KeyCode.Space);
				// Space alone leaves the game paused, so both keys are needed to go on.
				Assert.Equal (0f, Time.timeScale);
				Hold (KeyCode.Space, KeyCode.UpArrow);
			} else if (i == 5)
				Host.Tap ("GUICamera/controls/shoot_right");
			else if (i == 6)
				Host.Tap ("GUICamera/controls/shoot_left");
			else
				Host.Tap ("GUICamera/tutor_pops/tutorial_text_07");
			// The right input for each checkpoint sets time running again.
			Assert.Equal (1f, Time.timeScale);
		}
		Assert.Equal (1, PlayerPrefs.GetInt ("tutorial_finished"));
		Assert.False (Game.Instance.tutorial);
		Assert.True (Hud.Instance.distance_to_finish_go.activeSelf);
		Assert.True (ChallengeManager.Instance.challengeAspect.activeSelf);
		// Compared with == so that a destroyed Unity object also counts as null.
		Assert.True (Hud.Instance.tutor_pops == null);

		// The district's level follows from here, after the run-start panel
		Host.Tap ("GUICamera/lets_run/btn_run");
		EngineHost.Run (2f);
		Assert.NotNull (GameObject.Find ("piece_coins(Clone)"));
		Assert.Null (GameObject.Find ("piece_tutorial(Clone)"));

		Host.Tap ("GUICamera/btn_pause");
		Host.Tap ("GUICamera/pause/btn_menu");
		EngineHost.Run (1f);
		// Playing again from the menu must give the normal run-start panel and no tutorial piece.
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Assert.False (Game.Instance.tutorial);
		Assert.True (Hud.Instance.lets_run.activeSelf);
		Assert.Null (GameObject.Find ("piece_tutorial(Clone)"));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void TutorialRunHasNoStartMenuNoDeathNoBoosterCost ()
	{
		Player p = StartTutorial (("Player_shots", 0), ("coins", 0));
		Assert.False (p.menumode);
		Assert.False (Hud.Instance.lets_run.activeSelf);
		Assert.False (Hud.Instance.distance_to_finish_go.activeSelf);
		// The tutorial run is already moving, with no start panel to wait at.
		Assert.True (p.distance > 0);

		p.EnemyDead ();
		p.EnemyBulletHit ();
		// Neither an enemy death nor a bullet kills him during the tutorial.
		Assert.False (p.isDead);

		p.ShootBooster ();
		Assert.NotEmpty (Object.FindObjectsOfType<Bullet> ());
		// With no shots and no coins, the booster still fires, the shot counter stays 0 and no
		// gold popup opens.
		Assert.Equal ("0", Hud.Instance.shoots.text);
		Assert.False (Hud.Instance.popup_gold.gameObject.activeSelf);
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (0, Debug.errorCount);
	}
}
