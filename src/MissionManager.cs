/*
 * Tracks progress for mission ids 0 to 76, each with a state, a counter and a fixed target, skip
 * price and reward, and keeps them in PlayerPrefs. Awake loads the saved values and tops up to
 * three active or finished missions. The gameplay event methods pass each event to a fixed set of
 * ids through AddMissionCnt, which advances only active missions and marks them finished at their
 * target. CollectMission and SkipMission award a star, retire the mission and pull a replacement
 * through GetFreeMission, while GetMissionLine maps three display slots onto live missions and
 * SyncBack writes everything back.
 */
using System;
using UnityEngine;

public class MissionManager : MonoBehaviour {

	//Enumerations
	public static readonly int MISSION_NUM = 76;
	/// <summary>
	/// State codes are saved per id as plain ints. Since 0 is what PlayerPrefs returns for a key
	/// never stored, every unsaved mission reads as inactive.
	/// </summary>
	public static readonly int STATE_INACTIVE = 0;
	public static readonly int STATE_ACTIVE = 1;
	public static readonly int STATE_FINISHED = 2;
	public static readonly int STATE_COLLECTED = 3;
	public static readonly int STATE_SKIPPED = 4;

	public static MissionManager Instance;
	

	
	
	//Missions meta
	int[] mission_state;
	/// <summary>
	/// Progress per mission id, sized in Awake. Once a mission reaches its target, AddMissionCnt
	/// clamps the count to that target.
	/// </summary>
	int[] mission_cnt;
	/// <summary>
	/// Mission id shown in each of three slots, with -1 while a slot is still empty. GetMissionLine
	/// fills and refreshes the slots lazily.
	/// </summary>
	int[] mission_lines;
	
	
	//Extra to everything
	int biggest_mission_idx;//To get next mission
	/// <summary>
	/// Held only in memory, so after a restart it is 0 until the next collect or skip.
	/// </summary>
	int previous_mission_id;
	/// <summary>
	/// Grows by one for each collected or skipped mission. Ranks are derived from it in groups of
	/// three.
	/// </summary>
	int collected_stars;
	private bool awaked = false;
	public int limited_offer_num;
	
	/// <summary>
	/// Count at which AddMissionCnt marks each mission id finished, indexed by id like the two
	/// tables below.
	/// </summary>
	readonly int[] mission_target = {
		1,      10000,    3000,     1,        1,        3,        5,        5,        10000,    1,       //11
		5,      10,       1,        10,       1,        10000,    1,        20,       1,        30000,   //21
		100,    1,        500,      5,        2000,     50,       10,       50000,    1,        1,       //31
		25000,  10,       10,       60000,    1,        1000,     10,       1000,     1,        150000,  //41
		30,     100,      1,        15,       3000,     90000,    50,       15,       100000,   1,       //51
		2000,   15,       20,       100,      500,      5000,     500000,   10000,    25000,    50000,   //61
		20,     50,       100,      20,       50,       100,      10,       25,       50,       2000,    //71
		10,     10,       5,        10000,    3,        5,        10                                    //FINISHED 
	};
	
	readonly int[] missions_skip_prices = {
		500,  1000,  3000,  500,  4500,  1000,  1000,  1000,  500,  500,  //11  
		1000,  1500,  3000,  1000,  1000,  3500,  4000,  2000,  2500,  500,  //21
		3500,  3500,  1000,  1500,  500,  3000,  4000,  4000,  4000,  2000, //31
		1000,  1500,  3500,  500,  3000,   2000, 1500,  4000,  4500,  4000,  //41
		4500,  4000,  4000,  3000,  500,  500,  4500,  3000,  4000,  4500,  //51
		4000, 4000,   4500,  4000,  4500, 500,    4500,  1000, 2000,  4000,  //61
		1000, 2000,  4000,  1000,  2000,  4000,  1000,  2000,  4000,  3000,  //71
        3000, 3000, 1500,   2500,  1500,  3000,  4500                        //FINISHED
	};
	
	readonly int[] missions_rewards = {
		1, 2, 2, 1, 3, 1, 1, 1, 1, 1,
        1, 1, 3, 1, 1, 2, 2, 1, 1, 1,
        2, 3, 1, 1, 1, 2, 1, 2, 3, 1,
        2, 1, 2, 2, 1, 1, 1, 2, 3, 3,
        2, 2, 1, 1, 2, 2, 3, 2, 3, 3,
        2, 3, 3, 2, 3, 3, 3, 1, 2, 3,
        1, 2, 3, 1, 2, 3, 1, 2, 3, 2,
        2,   2,   1  ,2,  1,   2,  3       //FINISHED
	};
	


	//Methods
	public int GetMissionLine(int id) {
		
		// Keeps the stored mission for slot id (0 to 2) while that mission is active or finished.
		// Otherwise it takes the first active or finished id that no slot holds. Example: slot 1
		// held 4, mission 4 was collected, missions 2 and 7 are active and 2 sits in slot 0, so
		// slot 1 becomes 7.
		if (mission_lines[id] == -1 || 
		    (mission_state[mission_lines[id]] != STATE_ACTIVE && mission_state[mission_lines[id]] != STATE_FINISHED)) {
			for (int i=0; i<mission_state.Length; i++) {
				if (mission_state[i] == STATE_ACTIVE || mission_state[i] == STATE_FINISHED) {
					if (i != mission_lines[0] && i != mission_lines[1] && i != mission_lines[2]) {
						mission_lines[id] = i;
						return i;
					}
				}
			}	
			// With no unassigned live mission it returns 0 and leaves the slot as it was.
			return 0;
		} else {
			return mission_lines[id];
		}
	}
	
	
	
	
	
	void Awake () {
		Instance = this;
		// One more than MISSION_NUM, so ids 0 to MISSION_NUM all fit, matching the 77 entries in
		// each table.
		mission_state = new int[MISSION_NUM + 1];
		mission_cnt  = new int[MISSION_NUM + 1];
		mission_lines = new int[3]{-1, -1, -1};

		// Both keys read as 0 on a fresh install.
		biggest_mission_idx = PlayerPrefs.GetInt("biggest_mission_idx");
		collected_stars = PlayerPrefs.GetInt("collected_stars");

		int num_active_missions = 0;
		for(int i=0; i<mission_cnt.Length; i++) {
			mission_cnt[i] = 	PlayerPrefs.GetInt("mission_cnt_" + i, 0);
			mission_state[i] =  PlayerPrefs.GetInt("mission_state_" + i, 0);
			// Counts missions already in play so that ActivateMissions only adds the shortfall. On
			// a fresh install the count is 0, so ids 0, 1 and 2 are activated and
			// biggest_mission_idx becomes 3.
			if (mission_state[i] == STATE_ACTIVE || mission_state[i] == STATE_FINISHED) {
				num_active_missions ++;
			}
		}
		// Tops up to three active or finished missions. awaked is still false, so the SyncBack
		// calls inside do nothing until the single save below.
		ActivateMissions(true, num_active_missions);
		awaked = true;
		// The one save of the loaded and topped-up state.
		SyncBack();

	}

	public int GetCurrentLimitedOffer(){
		return 0;
	}

	public string GetCurrentLimitedOfferTimer(){
		// Counts down to the end of Wednesday, local time. For example, Tuesday 14:30:15 gives 1 d
		// 9 h 29 m 44 s.
		DayOfWeek current_day = System.DateTime.Now.DayOfWeek;
		int days_left = 0;

		if (current_day == DayOfWeek.Monday) {
			days_left = 2;
		} else if (current_day == DayOfWeek.Tuesday) {
			days_left = 1;
		} else if (current_day == DayOfWeek.Wednesday) {
			days_left = 0;
		}else {
			//shouldn't happen, but show any
			days_left = 9;
		}


		int hours_left = 23 - System.DateTime.Now.Hour;
		int minutes_left = 59 - System.DateTime.Now.Minute;
		int seconds_left = 59 - System.DateTime.Now.Second;
		
		return string.Empty + days_left + " d " + hours_left + " h " + minutes_left+" m " + seconds_left + " s";
	}
	//Meta methods

	public string GetTip() {
		// The integer Random.Range excludes its upper bound, so the keys run from @tip1 to @tip20.
		// GetLoc returns the key itself when no text matches.
		string id = "@tip" + UnityEngine.Random.Range(1, 21);
		return TextManager.Instance.GetLoc(id);
	}

	void SyncBack() {
		if (!awaked) return;
		for(int i=0; i<mission_cnt.Length; i++) {
			PlayerPrefs.SetInt("mission_cnt_" + i, mission_cnt[i]);
			PlayerPrefs.SetInt("mission_state_" + i, mission_state[i]);
		}
		
		PlayerPrefs.SetInt("biggest_mission_idx", biggest_mission_idx);
		// rated_rank is written only from 9 stars up. For example, 11 stars stores 3, which is one
		// less than getCurrentRank.
		if (collected_stars / 3 >= 3) {
			PlayerPrefs.SetInt("rated_rank", collected_stars / 3);
		}
		// Goes through PlayerPrefsM.setInt, which calls PlayerPrefs.Save and so also flushes the
		// keys set above, then refreshes the PlayerPrefsM cache.
		PlayerPrefsM.setInt("collected_stars", collected_stars);
    }

	
	void GetFreeMission() {
		// Ids 0..56 are handed out in order. After that, ids are drawn at random from 57..76,
		// since the upper bound is exclusive. The draw skips the mission just ended, the three
		// slotted ones and any active or finished one, so at least one other id must remain.
		if (biggest_mission_idx > 56) {
			int id = UnityEngine.Random.Range(57, mission_cnt.Length);
			while (previous_mission_id == id || mission_lines[0] == id || mission_lines[1] == id || mission_lines[2] == id || mission_state[id] == STATE_ACTIVE || mission_state[id] == STATE_FINISHED) {
				id = UnityEngine.Random.Range(57, mission_cnt.Length);
			}
			mission_state[id] = STATE_ACTIVE;
			mission_cnt[id] = 0;
		} else {
			// biggest_mission_idx is the next id to hand out. Activating 56 moves it to 57, and
			// from then on the random branch is used.
			mission_state[biggest_mission_idx] = STATE_ACTIVE;
			mission_cnt[biggest_mission_idx] = 0;
			biggest_mission_idx++;
		}
		SyncBack();
	}
	
	
	//Platform-independent public methods
	public int getCollectedStars() {
		return collected_stars;
	}

	public int getCurrentRank() {
		// Three stars per rank, counting from 1, so 7 stars gives rank 3.
		return (collected_stars / 3) + 1;
	}

	public void ActivateMissions(bool first_time, int cnt) {
		if (first_time) {
			// Adds only the shortfall up to three. With cnt of 3 or more, nothing is activated.
			for (int i = 0; i < 3 - cnt; i++) {
				GetFreeMission();
			}
		} else {
			GetFreeMission();
		}
		SyncBack();
	}
	
	public void CollectMission(int id) {
		collected_stars++;
		// Recorded before ActivateMissions runs, so the random draw skips this id.
		previous_mission_id = id;
		mission_state[id] = STATE_COLLECTED;
		SyncBack();
		ActivateMissions(false, 0);
		AchievementsManager.Instance.AddAchievementStep (Constants.ACH_RESPECTED);
		AchievementsManager.Instance.AddAchievementStep (Constants.ACH_VIP);
	}

	public void SkipMission(int id) {
		collected_stars ++;
		previous_mission_id = id;
		// Same as CollectMission apart from the stored state, so a skip also earns a star.
		mission_state[id] = STATE_SKIPPED;
		SyncBack();
		ActivateMissions(false, 0);
		AchievementsManager.Instance.AddAchievementStep (Constants.ACH_RESPECTED);
		AchievementsManager.Instance.AddAchievementStep (Constants.ACH_VIP);
	}
	
	public int getMissionState(int id) {
		// These getters index the per-id arrays directly, so id must be between 0 and MISSION_NUM.
		return mission_state[id];
	}
	
	public int getMissionCnt(int id) {
		return mission_cnt[id];
	}
	
	public int getMissionTarget(int id) {
		return mission_target[id];
	}
	
	public string getMissionText(int id) {
		return TextManager.Instance.GetLoc("@mission" + id);
	}
	
	public int getMissionSkipPrice(int id) {
		return missions_skip_prices[id];
	}
	
	public int getMissionCollectGems(int id) {
		return missions_rewards[id];
	}




	//Missions helper methods
	
	public void AddGamePlayed() {
		// Each event adds to a fixed list of ids. AddMissionCnt ignores any id that is not active,
		// so only missions currently in play advance.
		AddMissionCnt(0, 1);
		AddMissionCnt(6, 1);
		AddMissionCnt(53, 1);
	}
	
	public void AddScores(int n) {
		AddMissionCnt(1, n);
		AddMissionCnt(19, n);
		AddMissionCnt(33, n);
		AddMissionCnt(45, n);
		AchievementsManager.Instance.AddPoints(n);
	}
	
	public void AddMeter(int n) {
		AddMissionCnt(2, n);
		AddMissionCnt(15, n);
		AddMissionCnt(27, n);
		AddMissionCnt(39, n);
		AddMissionCnt(44, n);
		AddMissionCnt(55, n);
		AddMissionCnt(56, n);
		AddMissionCnt(57, n);
		AddMissionCnt(58, n);
		AddMissionCnt(59, n);
		AddMissionCnt(69, n);
		ChallengeManager.Instance.AddReachMeters(n);
		AchievementsManager.Instance.AddMeter(n);
	}	
	
	public void AddSpin() {
		AddMissionCnt(5, 1);
		AddMissionCnt(26, 1);
	}
	
	public void AddKillBacteria() {
		AddMissionCnt(7, 1);
		AddMissionCnt(17, 1);
		AddMissionCnt(25, 1);
		AddMissionCnt(36, 1);
		AddMissionCnt(41, 1);
		AddMissionCnt(47, 1);
		AddMissionCnt(52, 1);
		AddMissionCnt(54, 1);
		AddMissionCnt(60, 1);
		AddMissionCnt(61, 1);
		AddMissionCnt(62, 1);
		AddMissionCnt(70, 1);
		AchievementsManager.Instance.AddBacterias(1);
	}	
	
	public void AddUseSecondChance() {
		AddMissionCnt(3, 1);
	}	
	
	public void AddCollectCoins(int n) {
		AddMissionCnt(8, n);
		AddMissionCnt(30, n);
		AddMissionCnt(37, n);
		AddMissionCnt(48, n);
		AddMissionCnt(73, n);
	}
	
	public void AddUpgradeGarfield() {
		AddMissionCnt(4, 1);
	}
	
	public void AddFullyUpgradeGarfield() {
		AddMissionCnt(16, 1);
	}
	
	public void AddBuyCharacter() {
		AddMissionCnt(18, 1);
	}
	
	public void AddChallengeCompleted() {
		AddMissionCnt(9, 1);
		AddMissionCnt(32, 1);
		AddMissionCnt(74, 1);
		AddMissionCnt(75, 1);
		AddMissionCnt(76, 1);
		AchievementsManager.Instance.AddChallenge(1);
	}
	
	public void AddPizzaScratch() {
		AddMissionCnt(10, 1);
		AddMissionCnt(31, 1);
		AddMissionCnt(43, 1);
	}
	
	public void AddAvoidPoliceCar() {
		AddMissionCnt(11, 1);
		AddMissionCnt(40, 1);
		AddMissionCnt(51, 1);
		AddMissionCnt(63, 1);
		AddMissionCnt(64, 1);
		AddMissionCnt(65, 1);
		AddMissionCnt(71, 1);
	}
	
	public void AddAvoidSmokingPipes() {
		AddMissionCnt(13, 1);
		AddMissionCnt(23, 1);
		AddMissionCnt(46, 1);
		AddMissionCnt(66, 1);
		AddMissionCnt(67, 1);
		AddMissionCnt(68, 1);
		AddMissionCnt(72, 1);
	}
	
	public void AddDefeatBoss(int level) {
		if (level == 1) {
			// Levels 1 to 5 each map to one mission. Every level, including others, is still
			// passed on to the achievement step.
			AddMissionCnt(12, 1);
		}else if (level == 2) {
			AddMissionCnt(21, 1);
		}else if (level == 3) {
			AddMissionCnt(29, 1);
		}else if (level == 4) {
			AddMissionCnt(38, 1);
		}else if (level == 5) {
			AddMissionCnt(49, 1);
		}
		AchievementsManager.Instance.AddAchievementStep (Constants.ACH_HERO_OF_BIG_APPLE, level);
	}
	
	public void AddReachDistrict(int level) {
		// Only levels 2 to 5 have missions, and other levels change nothing.
		if (level == 2) {
			AddMissionCnt(14, 1);
		}else if (level == 3) {
			AddMissionCnt(28, 1);
		}else if (level == 4) {
			AddMissionCnt(34, 1);
		}else if (level == 5) {
			AddMissionCnt(42, 1);
		}
	}	
	
	public void AddPickupPowerup() {
		AddMissionCnt(20, 1);
		ChallengeManager.Instance.AddPickupPowerup();
	}
	
	public void AddMeterWithoutShot(int n) {
		AddMissionCnt(22, n);
		AddMissionCnt(35, n);
		AddMissionCnt(50, n);
	}
	
	public void ClearMeterWithoutShot() {
		// Resets these counters whatever their state, finished ones included. The change is saved
		// by the next SyncBack.
		mission_cnt[22] = 0;
		mission_cnt[35] = 0;
		mission_cnt[50] = 0;
	}
	
	public void ClearOneLevelMissions() {
		int[] mission_arr = {1, 19, 23, 24, 33, 36, 37, 44, 45, 47, 51, 52, 55, 69, 70, 71, 72};
		for(int i=0; i<mission_arr.Length; i++) {
			int id = mission_arr[i];
			// Only active missions start over, and finished ones keep their clamped count.
			if (mission_state[id] == STATE_ACTIVE) {
				mission_cnt[id] = 0;
			}
		}
	}



	
	
	public void AddMissionCnt(int id, int cnt) {
		// Inactive, finished, collected and skipped missions ignore events.
		if (mission_state[id] != STATE_ACTIVE) return;
		mission_cnt[id] += cnt;
		// Example: id 1 has a target of 10000. At 9500, adding 800 gives 10300, so the mission
		// turns finished and its count is clamped to 10000.
		if (mission_cnt[id] >= mission_target[id]) {
			mission_state[id] = STATE_FINISHED;
			mission_cnt[id] = mission_target[id];
			// The HUD is told only when it exists and the player is alive, but the mission stays
			// finished either way. Nothing is saved here, so the next SyncBack writes the
			// progress.
			if (Hud.Instance != null) {
				if (Player.Instance.isDead) {
					return;
				}
				Hud.Instance.MissionFinished(id);
			}
		}
	}

	void OnApplicationPause(bool pause) {
		// Saves when the app goes to the background, not when it resumes.
		if(pause) 
			SyncBack();
	}

	void OnDestroy() {
		SyncBack();
    }
}
