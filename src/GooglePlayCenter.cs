using UnityEngine;
using SA.Common.Models;

#if UNITY_ANDROID && !UNITY_EDITOR
#endif
using SA.Common.Pattern;
public class GooglePlayCenter : MonoBehaviour {
	public static GooglePlayCenter Instance;
	public bool isLoggedIn() {
		return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
	}
	public static string playerLabel;

    private bool waitforplayer = false;
	private bool selfdie;
	private bool tryShowGlobal = false;
	private bool tryShowAch = false;
    private float wait_time = 0;
    void Awake() {
		tryShowGlobal = false;
		tryShowAch = false;
		if (Instance != null) {
			selfdie = true;
			Object.Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;

		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
		GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResult;
		GooglePlayManager.ActionAchievementUpdated += OnAchivmentUpdated;
		GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
		
		
		if(Util.IsInternetConnection()) {
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
				OnPlayerConnected ();
			} else {
				if (PlayerPrefs.GetInt ("GooglePlayCenter_autologin", 0) > 0) {
                    wait_time = 2f;
                    waitforplayer = true;
				}
			}
		}
	}
    void Update() {
        if (wait_time > 0) {
            wait_time -= Time.deltaTime;
            return;
        }
        if (!this.isLoggedIn() && this.waitforplayer) {
			waitforplayer = false;
            GooglePlayConnection.Instance.Connect();
		}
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




	private void OnLeaderBoardsLoaded(GooglePlayResult result) {
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
		if (result.isSuccess) {
			if(GooglePlayManager.Instance.GetLeaderBoard(Constants.LEAD_GLOBAL_RANKINGS) == null) {
				return;
			}
		} else {
			SA_StatusBar.text = result.message;

		}
	}
	private void OnAchievementsLoaded(GooglePlayResult result) {
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
		if (result.isSuccess) {
		} else {
			SA_StatusBar.text = result.message;
		}
	}
    public void LoadLeaderBoardsAndAchivments() {
	    GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
	    GooglePlayManager.Instance.LoadLeaderBoards();
	    GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
	    GooglePlayManager.Instance.LoadAchievements();
		PlayerPrefs.SetInt ("GooglePlayCenter_autologin", 1);
		PlayerPrefs.Save ();
    }

    public int GetMyScore() {
		if (!isLoggedIn ()) {
			return 0;
		}
	    if(GooglePlayManager.Instance.GetLeaderBoard(Constants.LEAD_GLOBAL_RANKINGS) != null) {
		    return (int)GooglePlayManager.Instance.GetLeaderBoard(Constants.LEAD_GLOBAL_RANKINGS).
	                GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).
	                LongScore;
	    }
	    return 0;
    }

    public void SetMyScore(int score) {
		if (!isLoggedIn ()) {
			return;
		}
		GooglePlayManager.Instance.SubmitScoreById(Constants.LEAD_GLOBAL_RANKINGS, (long)score);
    }

    public void ShowLeaderBoard() {
        if (!isLoggedIn()) {
			tryShowGlobal = true;
			tryShowAch = false;
			waitforplayer = true;
		} else {
            GooglePlayManager.Instance.ShowLeaderBoardById(Constants.LEAD_GLOBAL_RANKINGS);
        }
    }
	public void ShowAchivments() {
        if (!isLoggedIn()) {
			tryShowGlobal = false;
			tryShowAch = true;
			waitforplayer = true;
		} else {
			GooglePlayManager.Instance.ShowAchievementsUI();
		}
    }

    public void AddAchivment(string id) {
		if (!isLoggedIn ()) {
				return;
		}
		
		GPAchievement ach = GooglePlayManager.Instance.GetAchievement(id);
		if(ach != null && ach.State == GPAchievementState.STATE_HIDDEN) {
			RevealAchivment(id);
		}
		GooglePlayManager.Instance.UnlockAchievement (id);
	}

    public void RevealAchivment(string id) {
		if (!isLoggedIn ()) {
			return;
		}
		GooglePlayManager.Instance.RevealAchievement(id);
    }
    public int GetAchivmentSteps(string id) {
		if (!isLoggedIn()) {
			return 0;
		}
		GPAchievement ach = GooglePlayManager.Instance.GetAchievement(id);
		if (ach != null) {
			return ach.CurrentSteps;
		}
		return 0;
    }



    public void IncreaseAchivment(string id, int num) {
		if (!isLoggedIn()) {
			return;
		}
		
		GPAchievement ach = GooglePlayManager.Instance.GetAchievement(id);
		if(ach != null && ach.State == GPAchievementState.STATE_HIDDEN) {
			RevealAchivment(id);
		}
		GooglePlayManager.Instance.IncrementAchievementById(id, num);
	}

	public int SetAchivmentStep(string id, int num) {
		if (!isLoggedIn()) {
			return 0;
		}

		// Until the achievements are loaded the current steps are unknown, so nothing is sent.
		GPAchievement ach = GooglePlayManager.Instance.GetAchievement(id);
		if(ach == null) {
			return 0;
		}
	    if(ach.State == GPAchievementState.STATE_HIDDEN) {
			RevealAchivment(id);
		}
		int steps = GetAchivmentSteps(id);
		int add_steps = num - steps;
		if (add_steps > 0) {
		    IncreaseAchivment(id, add_steps);
			return add_steps;
		}
		return 0;
    }


	private void OnAchivmentUpdated(GooglePlayResult result) {
	}
		
	private void OnScoreSubmited(GooglePlayResult result) {
	}

	private void OnPlayerInfoLoaded(GooglePlayResult result) {
        if (result.isSuccess) {
			playerLabel = GooglePlayManager.Instance.player.name;
			LoadLeaderBoardsAndAchivments();
		} else {
			PlayerPrefsM.stop_gamecenter = 1;
			PlayerPrefs.SetInt ("stop_gamecenter", 1);
			PlayerPrefs.Save();
			playerLabel = "error: " + result.message;
        }
	}
	private void OnConnectionResult(GooglePlayConnectionResult result) {
	    if (result.IsSuccess) {
			waitforplayer = false;
		}
	}

	private void OnSignInFailed() {
		waitforplayer = false;
		PlayerPrefsM.stop_gamecenter = 1;
		PlayerPrefs.SetInt ("stop_gamecenter", 1);
		PlayerPrefs.Save();
	}

	private void OnPlayerDisconnected() {
		waitforplayer = false;
	}
	private void OnPlayerConnected() {
		waitforplayer = false;
		LoadLeaderBoardsAndAchivments();
	}
	void OnDestroy() {
		if (selfdie) {
			return;
		}
		if (!GooglePlayConnection.IsDestroyed) {
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
			GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResult;
		}
		if (!GooglePlayManager.IsDestroyed) {
			GooglePlayManager.ActionAchievementUpdated -= OnAchivmentUpdated;
			GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
		}
	}
}
