using System;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	/// <summary>
	/// Reads the step count the Google Play manager holds for the id, which is what a sync has sent
	/// so far.
	/// </summary>
	static int Steps (string id)
	{
		return GooglePlayManager.Instance.GetAchievement (id).CurrentSteps;
	}

	// Boots with Google Play sign-in remembered, the tutorial done, hearts and shots.
	static void Boot (int hearts, int shots)
	{
		// Play never signs in, so its isLoggedIn check holds only because of the autologin pref
		// set here.
		TestWorld.Boot (("hearts", hearts), ("tutorial_finished", 1), ("gems", 3), ("Player_shots", shots), ("GooglePlayCenter_autologin", 1));
	}

	// Plays district 1 from the menu (shooting the first bacteria when asked), sets the score and
	// ends the run on an enemy: the result window syncs the achievements and submits the score.
	static MenuResult Play (int score, bool shoot)
	{
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		EngineHost.Run (1.5f);
		if (shoot)
			Host.Tap ("GUICamera/controls/shoot_right");
		EngineHost.Run (3f);
		Assert.True (GooglePlayCenter.Instance.isLoggedIn ());
		// The score is set just before the death so that the result window totals it and the sync
		// sees it.
		Player.Instance.score = score;
		Host.Find ("Player").SendMessage ("EnemyDead");
		EngineHost.Run (3f);
		Host.Tap ("GUICamera/menu_key/btn_no");
		EngineHost.Run (3f);
		return MenuResult.Instance;
	}

	[Fact]
	public void RunMetresAndKillsReachAchievementStepsAfterSync ()
	{
		Boot (1, 1);
		Assert.NotNull (Play (0, true));
		int metres = (int)Player.Instance.distance;
		Assert.True (metres > 20);
		// The traveler steps are never more than the whole metres run and may trail them by up to
		// 10.
		Assert.InRange (Steps (Constants.ACH_BRONZETRAVELER), metres - 10, metres);
		Assert.Equal (Steps (Constants.ACH_BRONZETRAVELER), Steps (Constants.ACH_GOLDTRAVELER));
		// The bacteria shot in Play is the one kill, so both guardian counts are 1.
		Assert.Equal (1, Steps (Constants.ACH_BRONZEGUARDIAN));
		Assert.Equal (1, Steps (Constants.ACH_GOLDGUARDIAN));
		Assert.Equal (0, Steps (Constants.ACH_VIP));

		// A second sync sends only what was added since.
		MissionManager.Instance.AddKillBacteria ();
		AchievementsManager.Instance.SyncAchs ();
		// Silver is first read here: 2 is the run's kill plus the one just added.
		Assert.Equal (2, Steps (Constants.ACH_SILVERGUARDIAN));
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void BetterScoreIsSubmittedOnceAndALowerOneIsNot ()
	{
		Boot (2, 0);
		int submits = 0;
		// The delegate is kept in a variable so that the same instance can be taken off the static
		// event before the test ends.
		Action<GP_LeaderboardResult> count = r => submits++;
		GooglePlayManager.ActionScoreSubmited += count;
		int best = Play (50000, false).allscore;
		Assert.Equal (1, submits);
		Assert.Equal (best, GooglePlayCenter.Instance.GetMyScore ());
		Host.Tap ("game_result/btn_ready");
		EngineHost.Run (1f);
		Host.Tap ("popremovead/btn_back");
		// With score 0 the total is lower than the first run's, so the submit count stays 1 and
		// the stored score stays the best.
		Play (0, false);
		GooglePlayManager.ActionScoreSubmited -= count;
		Assert.Equal (1, submits);
		Assert.Equal (best, GooglePlayCenter.Instance.GetMyScore ());
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ShowGlobalScoreWhileSignedOutSignsInThenShows ()
	{
		TestWorld.Boot ();
		// A plain boot has no autologin pref, so the player starts signed out.
		Assert.False (GooglePlayCenter.Instance.isLoggedIn ());
		Host.Tap ("main_menu/btn_showglobalscore");
		Assert.True (GooglePlayCenter.Instance.isLoggedIn ());
		Assert.Equal ("leaderboard:" + Constants.LEAD_GLOBAL_RANKINGS, GooglePlayManager.lastShown);
		// The sign-in from the tap is remembered, so the next start signs in by itself.
		Assert.Equal (1, PlayerPrefs.GetInt ("GooglePlayCenter_autologin"));
	}

	[Fact]
	public void GameCenterGetsProgressAsAFraction ()
	{
		TestWorld.Boot ();
		// Turning Google Play off routes the menu and the sync to Game Center.
		PlayerDataManager.Instance.useGooglePlayServices = false;
		Host.Tap ("main_menu/btn_showach");
		Assert.Equal ("achievements", GameCenterManager.lastShown);

		MissionManager.Instance.AddDefeatBoss (2);
		MissionManager.Instance.AddDefeatBoss (1);
		MissionManager.Instance.CollectMission (MissionManager.Instance.GetMissionLine (0));
		AchievementsManager.Instance.SyncAchs ();
		// Two boss defeats out of the 5 steps read below give 2 / 5 = 0.4.
		Assert.Equal (0.4f, GameCenterManager.GetAchievementProgress (Constants.ACH_HERO_OF_BIG_APPLE));
		Assert.Equal (0.1f, GameCenterManager.GetAchievementProgress (Constants.ACH_RESPECTED));
		Assert.Equal (0.02f, GameCenterManager.GetAchievementProgress (Constants.ACH_VIP));
		Assert.Equal (2, iOSPlayCenter.Instance.GetAchivmentSteps (Constants.ACH_HERO_OF_BIG_APPLE, 5));
		Assert.Equal (0, Debug.errorCount);
	}
}
