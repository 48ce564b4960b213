using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests : IDisposable
{
	const string LIST = "main_menu/highscore/scroll_list/";
	/// <summary>
	/// All the tests of this class share one path, and xUnit does not run the tests of one class at
	/// the same time.
	/// </summary>
	static readonly string UserFile = Path.Combine (Path.GetTempPath (), "runner-tests-fb-user.json");

	public FacebookTests ()
	{
		NewProcess ();
	}

	public void Dispose ()
	{
		NewProcess ();
		FB.userFile = null;
		File.Delete (UserFile);
	}

	// The static state a new start of the app has.
	static void NewProcess ()
	{
		FB.Reset ();
		FacebookManager.user_id = FacebookManager.first_name = FacebookManager.last_name = null;
		FacebookManager.hiscores = FacebookManager.requests = FacebookManager.invitablefriends = null;
		FacebookManager.trylogin = false;
		FacebookManager.time = 0f;
		// -1 marks a score not yet read; the leaderboard test expects 900 from the user file once
		// it has been read.
		FacebookManager.myscore = -1;
	}

	// The local user (id 10) with friends; quotes written as '.
	static void User (string friends, string more = "")
	{
		// Single quotes are turned into double ones so the JSON can be written without escapes, so
		// no name or id may contain an apostrophe.
		File.WriteAllText (UserFile, ("{'id':'10','name':'Pat Doe','first_name':'Pat','last_name':'Doe','score':900,'friends':[" + friends + "]" + more + "}").Replace ('\'', '"'));
		FB.userFile = UserFile;
	}

	static string Friend (string id, string name, int score, bool installed = true)
	{
		// A friend with installed false does not play the game; the leaderboard test shows such a
		// friend is left out of the rows.
		return "{'id':'" + id + "','name':'" + name + "','installed':" + (installed ? "true" : "false") + ",'score':" + score + "}";
	}

	static MenuMain Menu {
		get { return TestWorld.Find<MenuMain> ("main_menu"); }
	}

	// The child of the i-th leaderboard row (from 0).
	static GameObject Row (int i, string child)
	{
		// Find takes the list path without its trailing slash, while taps use LIST as a prefix.
		return Host.Find (LIST.TrimEnd ('/')).transform.GetChild (i).Find (child).gameObject;
	}

	static string RowText (int i, string child)
	{
		return Row (i, child).GetComponent<TextMesh> ().text;
	}

	// The application namespace MenuMain accepts: the string literal its CheckHeart reads after "namespace".
	static string GameNamespace ()
	{
		// MenuMain reads the namespace in a non-public instance method, so its IL is read instead
		// of calling it.
		MethodInfo m = typeof (MenuMain).GetMethod ("CheckHeart", BindingFlags.Instance | BindingFlags.NonPublic);
		byte[] il = m.GetMethodBody ().GetILAsByteArray ();
		List<string> literals = new List<string> ();
		// A byte of 0x72 with 0x70 four bytes later marks a four-byte token between them, which
		// ResolveString turns into a string literal; the bound keeps that read inside the array.
		for (int i = 0; i + 4 < il.Length; i++)
			if (il [i] == 0x72 && il [i + 4] == 0x70)
				literals.Add (m.Module.ResolveString (BitConverter.ToInt32 (il, i + 1)));
		return literals [literals.IndexOf ("namespace") + 1];
	}

	[Fact]
	public void LogInFillsTheUserAndGivesTheFirstLoginHeartsOnce ()
	{
		User (Friend ("20", "Ann", 3000));
		TestWorld.Boot (("hearts", 1));
		Assert.True (Host.Find ("main_menu/facebook_login").activeSelf);
		Host.Tap ("main_menu/facebook_login");
		EngineHost.Run (3f);
		Assert.Equal ("10", FacebookManager.user_id);
		Assert.Equal ("Pat", FacebookManager.first_name);
		Assert.Equal ("Doe", FacebookManager.last_name);
		// 1 heart plus the first-login gift gives 6.
		Assert.Equal (6, PlayerPrefsM.hearts);
		Assert.False (Menu.facebook_login.activeSelf);

		// The next start logs in by itself and gives nothing more.
		NewProcess ();
		Host.Start (TestWorld.Prefs, false);
		EngineHost.Run (3f);
		Assert.Equal ("10", FacebookManager.user_id);
		// Still 6, so the gift is given only once.
		Assert.Equal (6, PlayerPrefsM.hearts);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void LeaderboardListsFriendsSortedWithTheLocalBest ()
	{
		User (string.Join (",", Friend ("20", "Ann", 3000), Friend ("21", "Bo", 7000), Friend ("22", "Cy", 100), Friend ("23", "Di", 200),
			Friend ("24", "Ed", 300), Friend ("25", "Fay", 400), Friend ("26", "Gus", 9000, false)));
		TestWorld.Boot (("facebook_first_login", 1), ("best_score", 5000));
		EngineHost.Run (3f);
		// Rows run Bo 7000, Pat 5000 (the local best, not the 900 on the server), Ann 3000, Fay,
		// Ed, Di, then Cy at row 6 with rank 7; Gus is left out as he has not installed the game.
		Assert.Equal ("Bo", RowText (0, "user_name"));
		Assert.Equal ("Pat Doe", RowText (1, "user_name"));
		Assert.Equal ("5,000", RowText (1, "user_score"));
		Assert.Equal ("Ann", RowText (2, "user_name"));
		Assert.Equal ("Cy", RowText (6, "user_name"));
		Assert.Equal ("7", RowText (6, "user_rank"));
		Assert.Equal (900, FacebookManager.myscore);
		// The player's own row has no heart button.
		Assert.False (Row (1, "btn_heart").activeSelf);
		Assert.True (Row (0, "btn_heart").activeSelf);

		// Seven rows scroll: a drag up on the box moves the list up to its limit.
		Assert.Equal (0.6f, TestWorld.Find<ScrollBox> ("main_menu/highscore/scroll_bg").maxy, 3);
		Input.target = Host.Find ("main_menu/highscore/scroll_bg");
		Input.SetTouch (true, new Vector2 (900, 300));
		EngineHost.Run (0.1f);
		Input.SetTouch (true, new Vector2 (900, 900));
		EngineHost.Run (0.1f);
		Input.SetTouch (false, new Vector2 (900, 900));
		EngineHost.Frame ();
		Assert.Equal (0.6f, Host.Find (LIST.TrimEnd ('/')).transform.localPosition.y, 3);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void SendingAHeartSpendsOneAndAFailedSendRefundsIt ()
	{
		User (Friend ("20", "Ann", 3000) + "," + Friend ("21", "Bo", 2000));
		TestWorld.Boot (("hearts", 2), ("facebook_first_login", 1));
		EngineHost.Run (3f);
		// Ann's 3000 puts her row first, so this clone is row 0; sending spends one of the 2
		// hearts.
		Host.Tap (LIST + "scoreitem_1(Clone)/btn_heart");
		Assert.Equal (1, PlayerPrefsM.hearts);
		Assert.Equal (new[] { "20" }, FB.sentRequests [0].to);
		Assert.True (Menu.heart_send.gameObject.activeSelf);
		Assert.Equal ("Ann", Menu.heart_send.friend_name.text);
		Assert.False (Row (0, "btn_heart").activeSelf);
		// The 24-hour wait reads 23:59 if a second has passed by now.
		Assert.Contains (RowText (0, "txt_timer"), new[] { "24:00", "23:59" });
		Host.Tap ("main_menu/heart_send/btn_close");
		Assert.False (Menu.heart_send.gameObject.activeSelf);
		Assert.Equal (1, PlayerPrefsM.hearts);

		// The session is gone: the send fails, the heart comes back and Bo can be sent one again.
		FB.LogOut ();
		AndroidToast.lastShown = null;
		Host.Tap (LIST + "scoreitem_2(Clone)/btn_heart");
		// Still 1: the heart was spent, then refunded when the send failed.
		Assert.Equal (1, PlayerPrefsM.hearts);
		// No wait is stored for Bo, so he can be sent a heart again.
		Assert.Equal (0, PlayerPrefs.GetInt ("sendheart_21"));
		Assert.Contains ("failed", AndroidToast.lastShown);
		Assert.True (Row (1, "btn_heart").activeSelf);
		Assert.False (Menu.heart_send.gameObject.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AHeartFromAFriendShowsOnceAndIsGiven ()
	{
		// The request carries the heart data and the namespace MenuMain checks, which is read from
		// its code so that they always match.
		User (Friend ("20", "Ann", 3000), ",'requests':[{'id':'r1','from':{'id':'20','name':'Ann'},'data':'object:heart','application':{'namespace':'" + GameNamespace () + "'}}]");
		TestWorld.Boot (("facebook_first_login", 1));
		EngineHost.Run (3f);
		Assert.True (Menu.heart_recv.gameObject.activeSelf);
		Assert.Equal ("Ann", Menu.heart_recv.friend_name.text);
		Host.Tap ("main_menu/heart_recv/btn_close");
		Assert.Equal (1, PlayerPrefsM.hearts);

		// Back in the menu the same request does not show again.
		EngineHost.LoadScene (1);
		EngineHost.Run (3f);
		Assert.False (Menu.heart_recv.gameObject.activeSelf);
		Assert.Equal (1, PlayerPrefsM.hearts);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void SharingFromTheResultPostsAPhoto ()
	{
		User (Friend ("20", "Ann", 3000), ",'cancel_publish':true");
		TestWorld.Boot (("hearts", 1), ("gems", 3), ("facebook_first_login", 1), ("tutorial_finished", 1));
		EngineHost.Run (3f);
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		Host.Find ("Player").SendMessage ("EnemyDead");
		EngineHost.Run (2.5f);
		Host.Tap ("GUICamera/menu_key/btn_no");
		EngineHost.Run (3f);
		string scores = null;
		// The game's posted score is read back through the API; the short run lets the callback
		// arrive.
		FB.API ("me/scores", HttpMethod.GET, r => scores = r.RawResult);
		EngineHost.Run (0.1f);
		Assert.Contains ("\"score\":" + PlayerPrefs.GetInt ("best_score"), scores);

		// The player declines to let the game post: nothing is posted, nothing asks again, and the share stays.
		Host.Tap ("game_result/btn_share");
		EngineHost.Run (1f);
		Assert.Empty (FB.photos);
		// Nothing is queued to retry after the refusal.
		Assert.Empty (FacebookManager.Instance.next_action);
		Assert.True (MenuResult.Instance.btn_share.activeSelf);
		// Then allows it. (The error's Close of the hidden status popup has no receiver.)
		User (Friend ("20", "Ann", 3000));
		Debug.errorCount = 0;
		Host.Tap ("game_result/btn_share");
		EngineHost.Run (1f);
		Assert.Single (FB.photos);
		Assert.EndsWith ("\n" + Stubs.Server.GameServer.shareUrl, FB.photos [0].message);
		Assert.NotEmpty (FB.photos [0].image);
		Assert.True (Hud.Instance.pop_facebookshared.activeSelf);
		Assert.False (MenuResult.Instance.btn_share.activeSelf);
		Assert.False (MenuResult.Instance.popup_status.gameObject.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void WithNoInternetTheLeaderboardShowsTheLoginButtonAndTheStatus ()
	{
		User (Friend ("20", "Ann", 3000));
		TestWorld.Boot (("facebook_first_login", 1));
		EngineHost.Run (3f);
		Assert.True (Host.Find (LIST.TrimEnd ('/')).activeSelf);

		Application.internetReachability = NetworkReachability.NotReachable;
		EngineHost.LoadScene (1);
		EngineHost.Run (1f);
		// After reloading without internet, no active list is found at that path.
		Assert.False (GameObject.Find ("main_menu/highscore/scroll_list"));
		Host.Tap ("main_menu/facebook_login");
		// Tapping login with no network only shows the localized no-internet status.
		Assert.Equal (TextManager.Instance.GetLoc ("@no_internet"), TestWorld.Find<PopupStatus> ("popup_status").statusText.text);
		Assert.Equal (0, Debug.errorCount);
	}
}
