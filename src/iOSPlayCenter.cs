/*
 * Wraps Game Center sign-in, one global leaderboard score and achievement progress behind a single
 * persistent instance. Awake keeps the first instance, registers achievements and event handlers,
 * and schedules a deferred login if the network is up and an earlier session signed in. Update
 * runs that login after a two-second delay. Once signed in, it shows a leaderboard or achievements
 * screen that was requested before sign-in. A successful sign-in loads the player's all-time score
 * into a local cache and sets the auto-login flag for later launches.
 */
using UnityEngine;
using SA.Common.Models;

public class iOSPlayCenter : MonoBehaviour {
	public static iOSPlayCenter Instance;
	bool tryShowGlobal = false;
	bool tryShowAch = false;

	private int hiScore = 0;

    private bool waitforplayer = false;
    private float wait_time = 0;

	/// <summary>
	/// A second instance destroys its own object and returns before subscribing, so the handlers
	/// are attached only once.
	/// </summary>
	void Awake () {
		tryShowGlobal = false;
		tryShowAch = false;
		if (Instance != null) {
			Object.Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;

		GameCenterManager.RegisterAchievement(Constants.ACH_HERO_OF_BIG_APPLE);
		GameCenterManager.RegisterAchievement(Constants.ACH_RESPECTED);
		GameCenterManager.RegisterAchievement(Constants.ACH_VIP);
		GameCenterManager.RegisterAchievement(Constants.ACH_HOUSE_FOR_FRIENDS);
		GameCenterManager.RegisterAchievement(Constants.ACH_HIGHCHARGED_PERSONA);
		GameCenterManager.RegisterAchievement(Constants.ACH_BRONZETRAVELER);
		GameCenterManager.RegisterAchievement(Constants.ACH_SILVERTRAVELER);
		GameCenterManager.RegisterAchievement(Constants.ACH_GOLDTRAVELER);
		GameCenterManager.RegisterAchievement(Constants.ACH_BRONZEGUARDIAN);
		GameCenterManager.RegisterAchievement(Constants.ACH_SILVERGUARDIAN);
		GameCenterManager.RegisterAchievement(Constants.ACH_GOLDGUARDIAN);
		GameCenterManager.RegisterAchievement(Constants.ACH_HIGH_FLIGHT);
		GameCenterManager.RegisterAchievement(Constants.ACH_GOLD_DIGGER);
		GameCenterManager.RegisterAchievement(Constants.ACH_TREASURE_CHEST);
		GameCenterManager.RegisterAchievement(Constants.ACH_CHALLENGE_ERA);

		GameCenterManager.OnAchievementsProgress += OnAchievementProgress;
		GameCenterManager.OnAchievementsReset += OnAchievementsReset;
		GameCenterManager.OnLeadrboardInfoLoaded += OnLeaderboardScoreLoaded;
		GameCenterManager.OnAuthFinished += OnAuthFinished;
		GameCenterManager.OnAchievementsLoaded += OnAchievementsLoaded;

        // A login is scheduled only when the flag written by OnAuthFinished is set. Otherwise the
        // first sign-in waits for a ShowLeaderBoard or ShowAchivments call.
        if (Util.IsInternetConnection()) {
			if (PlayerPrefs.GetInt ("GameCenter_autologin", 0) > 0) {
                wait_time = 2f;
                waitforplayer = true;
			}
        }
    }

	public bool isLoggedIn() {
		return GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated;
	}

	public int GetMyScore() {
		if (!isLoggedIn()) {
			return 0;
		}
		return hiScore;
	}

	public void SetMyScore(int score) {
		if (!isLoggedIn()) {
			return;
		}
		// The cache takes the submitted value even when it is lower than the score already held.
		GameCenterManager.ReportScore((long)score, Constants.LEAD_GLOBAL_RANKINGS, 0L);
		hiScore = score;
	}

	/// <summary>
	/// When not signed in, this records the leaderboard as the pending screen, clears any pending
	/// achievements request and asks Update to start sign-in.
	/// </summary>
	public void ShowLeaderBoard() {
        if (!isLoggedIn()) {
			tryShowGlobal = true;
			tryShowAch = false;
			waitforplayer = true;
		} else {
			GameCenterManager.ShowLeaderboard(Constants.LEAD_GLOBAL_RANKINGS);
		}
	}

	public void ShowAchivments() {
        if (!isLoggedIn()) {
			tryShowGlobal = false;
			tryShowAch = true;
			waitforplayer = true;
		} else {
			GameCenterManager.ShowAchievements();
		}
	}

	private void OnAuthFinished(SA.Common.Models.Result res) {
		if(res.IsSucceeded) {
			GameCenterManager.LoadLeaderboardInfo(Constants.LEAD_GLOBAL_RANKINGS);
			
			PlayerPrefs.SetInt ("GameCenter_autologin", 1);
			PlayerPrefs.Save ();

		} else {
			IOSNativePopUpManager.showMessage("Game Center ", "Player authentication failed");
		}
	}
	public int GetAchivmentSteps(string id, int max) {
		if (!isLoggedIn()) {
			return 0;
		}
		// Multiplies the progress by max and truncates, mirroring the num/max fraction sent by
		// SetAchivmentStep. A progress of 0.35 with max 10 gives 3.
		return (int)(GameCenterManager.GetAchievementProgress(id) * max);
	}
	public int SetAchivmentStep(string id, int num, int max) {
		if (!isLoggedIn()) {
			return 0;
		}
		
		// Sends num as a fraction of max, so num 3 with max 10 submits 0.3.
		GameCenterManager.SubmitAchievement(((float)num) / max, id);
		return 0;
    }
	private void OnAchievementsLoaded(SA.Common.Models.Result result) {
		if(result.IsSucceeded) {
		}
	}
	private void OnAchievementsReset(SA.Common.Models.Result result) {
	}


	private void OnAchievementProgress(GK_AchievementProgressResult result) {
	}

	private void OnLeaderboardScoreLoaded(GK_LeaderboardResult result) {
		if (result.IsSucceeded) {
			GK_Score sc = result.Leaderboard.GetCurrentPlayerScore(GK_TimeSpan.ALL_TIME, GK_CollectionType.GLOBAL);
			// Only a score from the global rankings board updates the cache.
			if (sc.LeaderboardId.Equals(Constants.LEAD_GLOBAL_RANKINGS)) {
				hiScore = (int)sc.LongScore;
			}
		}
	}
	private void OnScoreSubmitted(SA.Common.Models.Result result) {
		GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;
		if(result.IsSucceeded) {
		}
	}
    /// <summary>
    /// No work is done until wait_time runs out. Clearing waitforplayer before Init limits each
    /// request to a single sign-in call.
    /// </summary>
    void Update() {
        if (wait_time > 0) {
            wait_time -= Time.deltaTime;
            return;
        }
        if (!this.isLoggedIn() && this.waitforplayer) {
			waitforplayer = false;
			GameCenterManager.Init();
		}
		// Pending screens are shown on the first frame after sign-in succeeds. Each pending flag
		// is cleared before its show call.
		if (this.isLoggedIn()) {
            if (tryShowGlobal) {
                tryShowGlobal = false;
				ShowLeaderBoard();
            }
            if (tryShowAch) {
                tryShowAch = false;
				ShowAchivments();
            }
        }
    }
}
