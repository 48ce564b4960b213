// Stand-in for Stan's Assets Android Native plugin: Google Play services (connection, leaderboards,
// achievements kept in memory), the gallery saver and the native popups, which print what they show.
using System;
using System.Collections.Generic;
using System.IO;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }
public enum AndroidDialogTheme { ThemeDeviceDefaultDark, Holo }

public class GooglePlayResult : Result {
	public GooglePlayResult(bool succeeded, string message = null) : base(succeeded, message) {}
	public bool isSuccess { get { return IsSucceeded; } }
	public string message { get { return Message; } }
}

public class GooglePlayConnectionResult {
	public GooglePlayConnectionResult(bool success) { IsSuccess = success; }
	public bool IsSuccess { get; private set; }
}

public class GP_AchievementResult : GooglePlayResult {
	public GP_AchievementResult(bool succeeded) : base(succeeded) {}
}

public class GP_LeaderboardResult : GooglePlayResult {
	public GP_LeaderboardResult(bool succeeded) : base(succeeded) {}
}

public class GallerySaveResult : Result {
	public GallerySaveResult(bool succeeded) : base(succeeded) {}
}

public class GPScore {
	public GPScore(long score) { LongScore = score; }
	public long LongScore { get; private set; }
}

public class GPLeaderBoard {
	internal long best;

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection) {
		// Both arguments are ignored: the one best score kept by SubmitScoreById is returned for
		// every time span and collection.
		return new GPScore(best);
	}
}

public class GPAchievement {
	public GPAchievementState State { get; internal set; } = GPAchievementState.STATE_REVEALED;
	public int CurrentSteps { get; internal set; }
}

public class GooglePlayerTemplate {
	public GooglePlayerTemplate(string name) { this.name = name; }
	public string name { get; private set; }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection> {
	public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;
	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	// Signs the local player in at once.
	public void Connect() {
		if (State == GPConnectionState.STATE_CONNECTED) return;
		State = GPConnectionState.STATE_CONNECTED;
		GooglePlayManager.signedIn = new GooglePlayerTemplate("Player");
		Debug.Log("Google Play: player connected");
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult(true));
		if (ActionPlayerConnected != null) ActionPlayerConnected();
	}

	// Stand-in only: back to disconnected (tests).
	public static void Reset() {
		bool was = State == GPConnectionState.STATE_CONNECTED;
		State = GPConnectionState.STATE_DISCONNECTED;
		if (was && ActionPlayerDisconnected != null) ActionPlayerDisconnected();
	}
}

public class GooglePlayManager : Singleton<GooglePlayManager> {
	static readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();
	static readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();
	// Stand-in only: the last screen shown ("leaderboard:<id>" or "achievements").
	public static string lastShown;

	public static event Action<GP_AchievementResult> ActionAchievementUpdated;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	static bool Connected { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; } }

	internal static GooglePlayerTemplate signedIn;
	public GooglePlayerTemplate player { get { return signedIn; } }

	public GPLeaderBoard GetLeaderBoard(string leaderboardId) {
		GPLeaderBoard b;
		if (!boards.TryGetValue(leaderboardId, out b)) boards[leaderboardId] = b = new GPLeaderBoard();
		return b;
	}

	public GPAchievement GetAchievement(string achievementId) {
		GPAchievement a;
		if (!achievements.TryGetValue(achievementId, out a)) achievements[achievementId] = a = new GPAchievement();
		return a;
	}

	public void LoadLeaderBoards() {
		if (ActionLeaderboardsLoaded != null) ActionLeaderboardsLoaded(new GooglePlayResult(Connected, Connected ? null : "Not connected"));
	}

	public void LoadAchievements() {
		if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult(Connected, Connected ? null : "Not connected"));
	}

	public void SubmitScoreById(string leaderboardId, long score, string tag = "") {
		GPLeaderBoard b = GetLeaderBoard(leaderboardId);
		// The tag is ignored. Only the highest score submitted while connected is kept.
		if (Connected && score > b.best) b.best = score;
		if (ActionScoreSubmited != null) ActionScoreSubmited(new GP_LeaderboardResult(Connected));
	}

	public void ShowLeaderBoardById(string leaderboardId) {
		lastShown = "leaderboard:" + leaderboardId;
		Debug.Log("Google Play: showing leaderboard " + leaderboardId + " (best " + GetLeaderBoard(leaderboardId).best + ")");
	}

	public void ShowAchievementsUI() {
		lastShown = "achievements";
		Debug.Log("Google Play: showing achievements");
	}

	public void UnlockAchievement(string achievementName) {
		Change(achievementName, a => a.State = GPAchievementState.STATE_UNLOCKED);
	}

	public void RevealAchievement(string achievementName) {
		Change(achievementName, a => { if (a.State == GPAchievementState.STATE_HIDDEN) a.State = GPAchievementState.STATE_REVEALED; });
	}

	public void IncrementAchievementById(string achievementId, int numsteps) {
		// Steps only add up here. With no total steps kept, an incremental achievement never turns
		// unlocked, as it does in Google Play once its total is reached.
		Change(achievementId, a => a.CurrentSteps += numsteps);
	}

	void Change(string id, Action<GPAchievement> change) {
		if (Connected) change(GetAchievement(id));
		if (ActionAchievementUpdated != null) ActionAchievementUpdated(new GP_AchievementResult(Connected));
	}

	// Stand-in only: forget scores, achievements and the player (tests).
	public static void Reset() {
		boards.Clear();
		achievements.Clear();
		lastShown = null;
		signedIn = null;
	}
}

public class AndroidCamera : Singleton<AndroidCamera> {
	// Stand-in only: the file written by the last save.
	public static string lastSavedPath;

	public event Action<GallerySaveResult> OnImageSaved;

	// Writes the picture as a PNG under persistentDataPath/Gallery.
	public void SaveImageToGallery(Texture2D image, string name) {
		bool ok = false;
		string path = null;
		try {
			string dir = Path.Combine(Application.persistentDataPath, "Gallery");
			Directory.CreateDirectory(dir);
			path = Path.Combine(dir, name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? name : name + ".png");
			File.WriteAllBytes(path, image.EncodeToPNG());
			lastSavedPath = path;
			ok = true;
		} catch (Exception e) {
			Debug.LogError("Gallery save failed: " + e.Message);
		}
		if (OnImageSaved != null) OnImageSaved(new GallerySaveResult(ok));
	}
}

public class SA_StatusBar : MonoBehaviour {
	public static string text {
		set { Debug.Log("Status bar: " + value); }
	}
}

public class AndroidToast {
	// Stand-in only: the last toast text.
	public static string lastShown;

	public static void ShowToastNotification(string text, int duration) {
		// The duration is ignored, and no toast appears on screen; the text is only recorded and
		// logged.
		lastShown = text;
		Debug.Log("Toast: " + text);
	}
}

public class AN_PoupsProxy {
	// Stand-in only: the last popup, "title: message".
	public static string lastShown;

	public static void showMessage(string title, string message, AndroidDialogTheme theme) {
		// The theme is ignored and no dialog appears; the popup is only recorded and logged.
		lastShown = title + ": " + message;
		Debug.Log("Popup: " + lastShown);
	}
}

public class AndroidSocialGate {
	// Stand-in only: the last mail, "recipients: subject".
	public static string lastShown;

	public static void SendMail(string caption, string message, string subject, string recipients, Texture2D texture = null) {
		// The texture is never attached and no mail app opens; the mail is only recorded and
		// logged.
		lastShown = recipients + ": " + subject;
		Debug.Log("Mail (" + caption + ") to " + recipients + ": " + subject + " " + message);
	}
}
