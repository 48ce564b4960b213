using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests
{
	readonly ITestOutputHelper o;
	public TutorialTests (ITestOutputHelper o) { this.o = o; }

	void S (string w) { Player p = Player.Instance; o.WriteLine (w + " tut " + Game.Instance.tutorial + " mm " + p.menumode + " x " + p.transform.position.x + " y " + p.transform.position.y + " ts " + Time.timeScale + " err " + Debug.errorCount + " pops " + (Hud.Instance.tutor_pops ? Hud.Instance.tutor_pops.activeSelf : false)); }

	[Fact]
	public void Explore ()
	{
		TestWorld.Boot (("hearts", 1), ("gems", 3));
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		S ("start");
		KeyCode[][] keys = { new[] { KeyCode.Space }, new[] { KeyCode.UpArrow }, new[] { KeyCode.Space }, new[] { KeyCode.Space, KeyCode.UpArrow }, new[] { KeyCode.Space, KeyCode.UpArrow } };
		for (int i = 0; i < 8; i++) {
			int n = 0;
			while (Time.timeScale > 0 && n++ < 1000) EngineHost.Frame ();
			S ("met " + i + " after " + n);
			o.WriteLine (Host.Show ("GUICamera/controls"));
			EngineHost.Run (1.5f);
			S ("wait");
			if (i < 5) {
				foreach (var k in keys [i]) Input.SetKey (k, true);
				EngineHost.Run (0.1f);
				foreach (var k in keys [i]) Input.SetKey (k, false);
			} else if (i == 5) Host.Tap ("GUICamera/controls/shoot_right");
			else if (i == 6) Host.Tap ("GUICamera/controls/shoot_left");
			else Host.Tap ("GUICamera/tutor_pops/tutorial_text_07");
			S ("after");
		}
		EngineHost.Run (3f);
		S ("end");
		o.WriteLine (Host.Show ("GUICamera/lets_run"));
		o.WriteLine ("" + PlayerPrefs.GetInt ("tutorial_finished") + Hud.Instance.distance_to_finish_go.activeSelf + ChallengeManager.Instance.challengeAspect.activeSelf);
	}
}
