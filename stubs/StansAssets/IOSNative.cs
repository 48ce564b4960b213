// Stand-in for Stan's Assets iOS Native plugin: Game Center (sign-in on request, scores and
// achievement progress kept in memory) and the native popup, which prints what it shows.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;

public enum GK_TimeSpan { ALL_TIME }
public enum GK_CollectionType { GLOBAL }

public class GK_Score {
	public GK_Score(string leaderboardId, long score) { LeaderboardId = leaderboardId; LongScore = score; }
	public string LeaderboardId { get; private set; }
	public long LongScore { get; private set; }
}

public class GK_Leaderboard {
	public GK_Leaderboard(string id, long best) { this.id = id; this.best = best; }
	readonly string id;
	readonly long best;

	public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan, GK_CollectionType collection) {
		// Time span and collection are ignored. The score is the best one stored when this board
		// object was built.
		return new GK_Score(id, best);
	}
}

public class GK_AchievementProgressResult : Result {
	public GK_AchievementProgressResult(bool succeeded) : base(succeeded) {}
}

public class GK_LeaderboardResult : Result {
	public GK_LeaderboardResult(GK_Leaderboard board, bool succeeded) : base(succeeded) { Leaderboard = board; }
	public GK_Leaderboard Leaderboard { get; private set; }
}

public class GameCenterManager : MonoBehaviour {
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	static readonly Dictionary<string, float> progress = new Dictionary<string, float>();
	// Stand-in only: the last screen shown ("leaderboard:<id>" or "achievements").
	public static string lastShown;

	public static event Action<GK_AchievementProgressResult> OnAchievementsProgress;
	public static event Action<Result> OnAchievementsReset;
	public static event Action<GK_LeaderboardResult> OnLeadrboardInfoLoaded;
	public static event Action<Result> OnAuthFinished;
	public static event Action<Result> OnAchievementsLoaded;
	public static event Action<GK_LeaderboardResult> OnScoreSubmitted;

	public static bool IsInitialized { get; private set; }
	public static bool IsPlayerAuthenticated { get; private set; }

	// Signs the local player in at once.
	public static void Init() {
		IsInitialized = true;
		IsPlayerAuthenticated = true;
		Debug.Log("Game Center: player authenticated");
		if (OnAuthFinished != null) OnAuthFinished(new Result(true));
		if (OnAchievementsLoaded != null) OnAchievementsLoaded(new Result(true));
	}

	public static void RegisterAchievement(string achievementId) {
		if (!progress.ContainsKey(achievementId)) progress[achievementId] = 0f;
	}

	// Keeps the best score of each leaderboard.
	public static void ReportScore(long score, string leaderboardId, long context = 0) {
		// The context argument is ignored.
		long best;
		if (IsPlayerAuthenticated && (!scores.TryGetValue(leaderboardId, out best) || score > best)) scores[leaderboardId] = score;
		if (OnScoreSubmitted != null) OnScoreSubmitted(new GK_LeaderboardResult(Board(leaderboardId), IsPlayerAuthenticated));
	}

	public static void ShowLeaderboard(string leaderboardId) {
		lastShown = "leaderboard:" + leaderboardId;
		Debug.Log("Game Center: showing leaderboard " + leaderboardId);
	}

	public static void ShowAchievements() {
		lastShown = "achievements";
		Debug.Log("Game Center: showing achievements");
	}

	public static void LoadLeaderboardInfo(string leaderboardId) {
		if (OnLeadrboardInfoLoaded != null) OnLeadrboardInfoLoaded(new GK_LeaderboardResult(Board(leaderboardId), IsPlayerAuthenticated));
	}

	public static float GetAchievementProgress(string id) {
		float p;
		return progress.TryGetValue(id, out p) ? p : 0f;
	}

	// Keeps the highest progress reported.
	public static void SubmitAchievement(float percent, string achievementId) {
		if (IsPlayerAuthenticated && percent > GetAchievementProgress(achievementId)) progress[achievementId] = percent;
		if (OnAchievementsProgress != null) OnAchievementsProgress(new GK_AchievementProgressResult(IsPlayerAuthenticated));
	}

	static GK_Leaderboard Board(string id) {
		long best;
		scores.TryGetValue(id, out best);
		return new GK_Leaderboard(id, best);
	}

	// Stand-in only: signed out, no scores or progress (tests).
	public static void Reset() {
		IsInitialized = false;
		IsPlayerAuthenticated = false;
		scores.Clear();
		progress.Clear();
		lastShown = null;
	}
}

public class IOSNativePopUpManager {
	public static void showMessage(string title, string message) {
		// No alert is shown; title and message are only logged.
		Debug.Log("Popup: " + title + ": " + message);
	}
}
