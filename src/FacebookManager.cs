/*
 * Wraps the Facebook SDK in one persistent object that initializes it, logs the player in, asks
 * for publish permission, fetches the player's name, and posts scores, screenshots, heart requests
 * and invites. Callers queue work by setting next_action to a method name and param to a UI
 * target, and set trylogin when not logged in. Update runs a countdown in the static time field
 * and, when it expires, initializes, logs in, or calls the queued method through SendMessage.
 * Login and share callbacks clear isInProcess and send ImageSharedError or ImageSharedSuccess to
 * the UI object that param selects. Graph replies for scores, requests and friends are stored as
 * raw JSON in static strings for other code to read.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;

public class FacebookManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; any later copy of this object destroys itself there.
	/// </summary>
	public static FacebookManager Instance;
	
	private int FriendFilterSelection;
	private int NumFriendFilterGroups;
	
	private string[] FriendFilterTypes = new string[] { 
		"app_non_users", 
	};
	
	private List<string> FriendFilterGroupNames = new List<string>();
	private List<string> FriendFilterGroupIDs = new List<string>();

	public static string APP_ID = "YOUR_FACEBOOK_APP_ID";
	//Custom FriendSelector options
	public static string FriendSelectorTitle = "Garfield Smogbuster NYC";
	public static string FriendSelectorMessage = "Join to Garfield Smogbuster NYC!";
	/// <summary>
	/// Empty means no recipient limit; otherwise CallAppRequestAsFriendSelector parses it, and a
	/// parse failure is logged and leaves no limit.
	/// </summary>
	public static string FriendSelectorMax = string.Empty;	
	public static string FriendSelectorData = "{}";
	/// <summary>
	/// Comma-separated ids of friends who already installed the app, rebuilt by
	/// CallbackRefreshInviteFriends; each id carries a trailing comma, so "7,9," splits into "7",
	/// "9" and "".
	/// </summary>
	public static string FriendSelectorExcludeIds = string.Empty;
	/// <summary>
	/// Raw JSON of the last reply for each refresh call, null until that reply arrives.
	/// </summary>
	public static string hiscores;
	public static string invitablefriends;
	public static string requests;
	
	/// <summary>
	/// While true, Update does no SDK work and the Refresh methods return at once; Awake starts it
	/// true until a first login has been recorded in PlayerPrefs.
	/// </summary>
	public static bool login_failed = true;
	
	public static int myscore = -1;
	
	public static bool FBmode;

	public static string user_id;
	public static string first_name;
	public static string last_name;

	/// <summary>
	/// Name of a method on this GameObject that Update invokes once logged in; empty means nothing
	/// is queued, and ShareScreen and InviteFriend will not replace a queued name.
	/// </summary>
	public string next_action = string.Empty;
	/// <summary>
	/// Picks which UI receives share results: "best", "result", "selfie" or "AD".
	/// </summary>
	public string param = string.Empty;

	/// <summary>
	/// Countdown shared with the callbacks; setting it to 0 makes Update act about one frame later,
	/// because the frame that takes it below zero still returns and the next one acts.
	/// </summary>
	public static float time = 0f;
	
	/// <summary>
	/// Set to request a login; Update consumes it by clearing login_failed.
	/// </summary>
	public static bool trylogin = false;

	private static int tryouts = 2;

	//------------------------------------------------------
	private bool canPublish;
	private bool isInProcess; // Flag to check if in login/get info process...
	private bool refreshflip;
	/// <summary>
	/// Share text; TakeScreenshot appends a newline and a link to it in place before posting.
	/// </summary>
	public string post_message = string.Empty;
	/// <summary>
	/// Recipient of the last heart, which CallbackSendHeart needs to refund or report it.
	/// </summary>
	private string sendheartid = string.Empty;
	//-------------------------------------------------------
	//This is the callback when FB is done with its initialization
	//Call to complete loggin process after init is succeeded
	private void OnInitComplete() {
		// Restarts Update's countdown so it acts on the next frames.
		time = 0f;
		
		if (FB.IsInitialized) {
			FB.ActivateApp();
		}
		
		// On a restored session, a missing publish permission (canPublish starts false) is
		// requested first; once granted, the user data is fetched.
		if (FB.IsLoggedIn && !isInProcess) {
			if (canPublish) {
				// Reqest player info...
				GetUserData();
			} else {
				if (!isInProcess) {
					isInProcess = true;
					List<string> publishPermissions = new List<string>() { "publish_actions" };
					FB.LogInWithPublishPermissions(publishPermissions.ToArray(), LoginPublishCallback);
				}
			}
		}
	}
	
	//Callback function for FB.Init()
	private void OnHideUnity(bool isGameShown) {
	}
	
	// Callback function for FB.LogInWithReadPermissions
	void LoginReadCallback(IResult result) {
		string message = string.Empty;
		isInProcess = false;
		
		MenuRecord mr = null;
		WebCamPhotoCamera wcpc = null;
		MenuShopADs msads = null;
		GameObject go = null;
		// The UI target is looked up before the result is known so both branches can report to it;
		// "best" also hides its connecting popup here.
		if (param == "best") {
			go = GameObject.Find("game_result/new_record");
			if (null != go) {
				mr = go.GetComponent<MenuRecord>();
				mr.pop_conn.SetActive(false);
            }
		} else if (param == "selfie") {
			go = GameObject.Find("SelfieMainCamera");
			if (null != go) {
				wcpc = go.GetComponent<WebCamPhotoCamera>();
			}
        } else if (param == "AD") {
            go = GameObject.Find("shop_ADs");
			if (null != go) {
				msads = go.GetComponent<MenuShopADs>();
			}
		}
		// If the Success or Cancel Result came back, using FB.IsLoggedIn would be more appropriate...
		if (!FB.IsLoggedIn) {
			message = "Login cancelled by Player";
			login_failed = true;

			if ( Player.Instance != null ) {
				GameObject _go = GameObject.Find("POPup_connecting");
				if (null != _go) {
					_go.SetActive(false);
				}
			}
			if (param == "best" && mr != null) {
				mr.SendMessage("ImageSharedError", message);
			} else if (param == "result" && MenuResult.Instance != null) {
				MenuResult.Instance.SendMessage("ImageSharedError", message);
			} else if (param == "selfie" && wcpc != null) {
				wcpc.SendMessage("ImageSharedError", message);
			} else if (param == "AD" && msads != null) {
				msads.SendMessage("ImageSharedError", message);
			}
		} else {
			login_failed = false;
			// The first successful login grants 5 hearts once; the same PlayerPrefs key lets Awake
			// start with login allowed on later launches.
			if ( PlayerPrefs.GetInt( "facebook_first_login", 0 ) == 0 ) {
				PlayerPrefs.SetInt("facebook_first_login", 1);
				PlayerPrefs.Save();
				ShopManager.ModHearts( 5 );
			}
			GetUserData();
		}
		
		time = 0f;

		if (!FB.IsLoggedIn) {
			if (tryouts > 0) {
				tryouts--;
			} else {
				login_failed = true;
			}
		}
	}
	
	// Callback function for FB.LogInWithPublishPermissions...
	void LoginPublishCallback(IResult result) {
		string message = string.Empty;
		isInProcess = false;
		
		MenuRecord mr = null;
		WebCamPhotoCamera wcpc = null;
		MenuShopADs msads = null;
		GameObject go = null;
		if (param == "best") {
			go = GameObject.Find("game_result/new_record");
			if (null != go) {
				mr = go.GetComponent<MenuRecord>();
				mr.pop_conn.SetActive(false);
            }
		} else if (param == "selfie") {
			go = GameObject.Find("SelfieMainCamera");
			if (null != go) {
				wcpc = go.GetComponent<WebCamPhotoCamera>();
			}
        } else if (param == "AD") {
            go = GameObject.Find("shop_ADs");
			if (null != go) {
				msads = go.GetComponent<MenuShopADs>();
			}
		}

		// On a publish error or cancel, canPublish stays false and the queued share is dropped, so
		// the next share asks for permission again.
		if (!string.IsNullOrEmpty(result.Error) || result.Cancelled) {
			message = string.IsNullOrEmpty(result.Error) ? "Login cancelled by Player" : "Error Response:\n" + result.Error;
			if (param == "best" && mr != null) {
				mr.SendMessage("ImageSharedError", message);
			} else if (param == "result" && MenuResult.Instance != null) {
				MenuResult.Instance.SendMessage("ImageSharedError", message);
			} else if (param == "selfie" && wcpc != null) {
				wcpc.SendMessage("ImageSharedError", message);
			} else if (param == "AD" && msads != null) {
				msads.SendMessage("ImageSharedError", message);
			}
			canPublish = false;
			next_action = string.Empty;
			// Stops any TakeScreenshot coroutine still running on this object.
			StopAllCoroutines();
		} else {
			// next_action stays set, so Update later replays ShareScreen, which restarts
			// TakeScreenshot with permission now granted.
			canPublish = true;
			GetUserData();
		}
	}

	// Delete a request...
	public void DeleteRequest(string id) {
		FB.API(id, HttpMethod.DELETE, Callback, new WWWForm());
	}

	// Publish score...
	public void PublishMyScore(int score) {
		if (FB.IsLoggedIn) {
			WWWForm scoreForm = new WWWForm();
			scoreForm.AddField("score", string.Empty + score);
			// Posts nothing when logged out; the score is sent as a decimal string.
			FB.API("me/scores", HttpMethod.POST, Callback, scoreForm);
		}
	}
	
	void Callback(IGraphResult result) {
		string message = string.Empty;
		
		if(!string.IsNullOrEmpty(result.Error)) 
		{
			message = "Error Response:\n" + result.Error;
		} 
		else if(!string.IsNullOrEmpty(result.RawResult))
		{
			message = "Success Response:\n" + result.RawResult;
		}
		else if(result.Texture != null)
		{
			message = "Success Response: texture\n";
		}
		else
		{
			message = "Empty Response\n";
		}
	}
	
	void CallbackScreenshotShare(IGraphResult result) {
		string message = string.Empty;
		
		MenuRecord mr = null;
		WebCamPhotoCamera wcpc = null;
		MenuShopADs msads = null;
		// For "best" the MenuRecord is found under MenuResult, not by the path used in the login
		// callbacks.
		if (param == "best" && MenuResult.Instance != null) {
			mr = MenuResult.Instance.gameObject.GetComponentInChildren<MenuRecord>();
			mr.pop_conn.SetActive(false);
		} else if (param == "selfie") {
			wcpc = FindObjectOfType<WebCamPhotoCamera>();
		} else if (param == "AD") {
			msads = FindObjectOfType<MenuShopADs>();
		}

		// An error reports its text; a non-empty reply counts as success; an empty reply reports
		// an error with an empty message.
		if (!string.IsNullOrEmpty(result.Error)) {
			message = "Error Response:\n" + result.Error;
			if (param == "best" && mr != null) {
				mr.SendMessage("ImageSharedError", message);
			} else if (param == "result" && MenuResult.Instance != null) {
				MenuResult.Instance.SendMessage("ImageSharedError", message);
			} else if (param == "selfie" && wcpc != null) {
				wcpc.SendMessage("ImageSharedError", message);
			} else if (param == "AD" && msads != null) {
				msads.SendMessage("ImageSharedError", message);
			}
		} else if (!string.IsNullOrEmpty(result.RawResult)) {
			if (param == "best" && mr != null) {
				mr.SendMessage("ImageSharedSuccess");
			} else if (param == "result" && MenuResult.Instance != null) {
				MenuResult.Instance.SendMessage("ImageSharedSuccess");
			} else if (param == "selfie" && wcpc != null) {
				wcpc.SendMessage("ImageSharedSuccess");
			} else if (param == "AD" && msads != null) {
				msads.SendMessage("ImageSharedSuccess");
			}
		} else {
			message = string.Empty;
			if (param == "best" && mr != null) {
				mr.SendMessage("ImageSharedError", message);
			} else if (param == "result" && MenuResult.Instance != null) {
				MenuResult.Instance.SendMessage("ImageSharedError", message);
			} else if (param == "selfie" && wcpc != null) {
				wcpc.SendMessage("ImageSharedError", message);
			} else if (param == "AD" && msads != null) {
				msads.SendMessage("ImageSharedError", message);
			}
		}
	}
	
	// Main function for share score screen to facebook...
	IEnumerator TakeScreenshot() {
		// ReadPixels must run after rendering finishes, or it copies an incomplete frame.
		yield return new WaitForEndOfFrame();
		
		// Without permission the share is queued and permission is requested; this run ends, and
		// the queued ShareScreen reruns it after LoginPublishCallback succeeds.
		if (!canPublish) {
			next_action = "ShareScreen";
			// Reqest login for Publish...
			if (!isInProcess) {
				isInProcess = true;
				List<string> publishPermissions = new List<string>() { "publish_actions" };
				FB.LogInWithPublishPermissions(publishPermissions.ToArray(), LoginPublishCallback);
			}
			yield break;
		}
		
		int width = Screen.width;
		int height = Screen.height;
		// Full-screen RGB24 capture without mipmaps, encoded as JPEG at quality 80; the texture is
		// destroyed once its bytes are taken.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] screenshot = tex.EncodeToJPG(80);
		Destroy(tex);

		if (PlayerDataManager.Instance != null) {
			// Waits for the server's share link and falls back to Constants.SHARE_APP_URL when it
			// is missing or empty.
			yield return StartCoroutine(PlayerDataManager.Instance.LoadShareUrlFromServer());
		}
		if (PlayerDataManager.Instance != null && !string.IsNullOrEmpty(PlayerDataManager.Instance.share_url)) {
			post_message = post_message + "\n" + PlayerDataManager.Instance.share_url;
		} else {
			post_message = post_message + "\n" + Constants.SHARE_APP_URL;
		}

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "score.jpg");
		wwwForm.AddField("message", post_message);
		// The post returns at once; the connecting popup shown below stays up until
		// CallbackScreenshotShare reports.
		FB.API("me/photos", HttpMethod.POST, CallbackScreenshotShare, wwwForm);
	
		MenuRecord mr = null;
		WebCamPhotoCamera wcpc = null;
		MenuShopADs msads = null;
		GameObject go = null;
		if (param == "best" && MenuResult.Instance != null) {
            mr = MenuResult.Instance.gameObject.GetComponentInChildren<MenuRecord>();
        } else if (param == "selfie") {
			go = GameObject.Find("SelfieMainCamera");
			if (null != go) {
				wcpc = go.GetComponent<WebCamPhotoCamera>();
			}
		} else if (param == "AD") {
			go = GameObject.Find("shop_ADs");
			if (null != go) {
				msads = go.GetComponent<MenuShopADs>();
			}
		}
		if (param == "best" && mr != null) {
			mr.pop_conn.SetActive(true);
        } else if (param == "result" && MenuResult.Instance != null) {
			MenuResult.Instance.ShowPopupConnecting();
        } else if (param == "selfie" && wcpc != null) {
			wcpc.ShowPopupConnecting();
		} else if (param == "AD" && msads != null) {
			msads.ShowPopupConnecting();
		}
	}
	
	// Take Screenshot and Share...
	public void ShareScreen() {
		// When not logged in, the share is queued and trylogin makes Update log in; a request made
		// while another action is queued is dropped.
		if (login_failed || !FB.IsLoggedIn) {
			if (next_action != string.Empty) return;
			trylogin = true;
			next_action = "ShareScreen";
		} else {
            // Started through Instance so the coroutine runs on the persistent object.
            Instance.StartCoroutine(TakeScreenshot());
		}
	}
	
	// Send Heart...
	public void SendHeart(string id) {
		// Nothing is sent when ModHearts(-1) returns false.
		if (!ShopManager.ModHearts(-1)) return;

		sendheartid = id;
		// Stores the send time per recipient; CallbackSendHeart resets it to 0 if the send fails.
		PlayerPrefs.SetInt("sendheart_" + id, Util.GetTimeSec());
		PlayerPrefs.Save();
		FB.AppRequest("I sent a heart to you", OGActionType.SEND, "YOUR_FACEBOOK_OBJECT_ID", new[] { id }, null, "Send a heart", CallbackSendHeart);
	}

	void CallbackSendHeart(IAppRequestResult result) {
		bool success = false;
		// Success needs no cancel, no error and a non-empty reply; otherwise the heart is refunded
		// and the menu's high-score items are refreshed.
		if (!result.Cancelled && string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult)) {
			success = true;
		}

		MenuMain menu = FindObjectOfType<MenuMain>();
		if (!success) {
			AndroidToast.ShowToastNotification("Heart send failed! Check your connection!", 3);
			ShopManager.ModHearts(1);
			PlayerPrefs.SetInt("sendheart_" + sendheartid, 0);
			PlayerPrefs.Save();
			if (menu != null) {
				menu.SendMessage("RefreshHighscoreItems");
			}
		} else if (menu != null) {
			menu.SendMessage("SendHeartCallbackSuccess", sendheartid);
		}
	}

	void CallAppRequestAsFriendSelector() {
		int? max = null;
		if (FriendSelectorMax != string.Empty) {
			try {
				max = int.Parse(FriendSelectorMax);
			} catch (System.Exception _e) {
				Debug.LogError(_e.Message);
			}
		}
		
		// Passes null, not an empty array, when there is nothing to exclude.
		string[] exclude = FriendSelectorExcludeIds == string.Empty ? null : FriendSelectorExcludeIds.Split(',');
		string message = FriendSelectorMessage;
		// Filters the selector to friends who do not use the app yet.
		FB.AppRequest(message, /*to*/ null, new List<object>() { "app_non_users" }, /*user ids exclude*/exclude, /*max recipients*/max, 
			FriendSelectorData, FriendSelectorTitle, FriendsInviteCallback);
	}

	protected void FriendsInviteCallback(IAppRequestResult result) {
	}
	
	public void InviteFriends() {
		try {
			CallAppRequestAsFriendSelector();
		} catch (System.Exception _e) {
			// Any exception from building the request is shown in a dialog, not rethrown.
			AN_PoupsProxy.showMessage("FB exception", _e.ToString(), AndroidDialogTheme.Holo);
		}
	}
	
	public void InviteFriend() {
		// Checks only login_failed, not FB.IsLoggedIn as ShareScreen does.
		if (login_failed) {
			if (next_action != string.Empty) return;
			trylogin = true;
			next_action = "InviteFriends";
		} else {
			InviteFriends();
		}
	}
	
	public void OpenADshop() {
        MenuMain menu = (MenuMain)FindObjectOfType(typeof(MenuMain));
        if (menu != null) {
            menu.SendMessage("OpenShopADs");
        }
    }
    
    public void BuyPreviousADs() {
        // Does nothing unless logged in.
        if (!login_failed && FB.IsLoggedIn) {
            MenuShopADs th = (MenuShopADs)FindObjectOfType( typeof( MenuShopADs ) );
            if ( th != null ) {
                th.SendMessage( "BuyPreviousADs" );
            }
        }
    }
	
	//------------------------------------------------------
	// Retrieve Facebook Scores
	public void RefreshScores() {
		if (login_failed) return;
		
		string query = "/" + APP_ID + "/scores?fields=score,user.limit(20)";
		FB.API(query, HttpMethod.GET, CallbackRefreshScores);
	}
	
	private void CallbackRefreshScores(IResult r) {
		hiscores = r.RawResult;
	}
	
	// Refresh Request list...
	public void RefreshRequests() {
		if (login_failed) return;
		
		FB.API("/me/apprequests", HttpMethod.GET, CallbackRefreshRequests);
	}
	
	private void CallbackRefreshRequests(IResult r) {
		requests = r.RawResult;
	}
	
	// Refresh Invitable Friends...
	public void RefreshInviteFriends() {
		if (login_failed) return;
		
		FB.API("/me/friends?fields=id,installed", HttpMethod.GET, CallbackRefreshInviteFriends);
	}
	
	private void CallbackRefreshInviteFriends(IResult r) {
		invitablefriends = r.RawResult;
		// An error reply, or one of five characters or fewer, is treated as empty and keeps the
		// previous exclude list. Longer replies must contain a "data" list whose entries have an
		// "installed" bool and an "id" string, or a cast throws.
		if (invitablefriends != null && invitablefriends.Length > 5 && string.IsNullOrEmpty(r.Error)) {
			// The list is cleared only for a usable reply and rebuilt from friends marked
			// installed; with installed ids 7 and 9 it becomes "7,9,".
			FriendSelectorExcludeIds = string.Empty;
			Dictionary<string, object> _elems = Facebook.MiniJSON.Json.Deserialize(invitablefriends) as Dictionary<string, object>;
			List<object> _datas = _elems["data"] as List<object>;
			for (int i = 0; i < _datas.Count; i++) {
				Dictionary<string, object> data = _datas[i] as Dictionary<string, object>;
				if ((bool)data["installed"] == true) {
					FriendSelectorExcludeIds += (string)data["id"] + ',';
				}
			}
		}
	}
	
	//------------------------------------------------------
	//Awake function from Unity's MonoBehavior
	void Awake() {
		FBmode = true;
		
		if (Instance == null) {
			Instance = this;

			// A player who has never logged in starts with SDK work blocked until trylogin is set.
			login_failed = (PlayerPrefs.GetInt("facebook_first_login", 0) == 0);
			
			DontDestroyOnLoad(this.gameObject);
			
			//Initialize FB SDK
			FB.Init(this.OnInitComplete, this.OnHideUnity);
		} else {
			Destroy(this.gameObject);
		}
		return;
	}
	
	// Update is called during each frame
	void Update() {
		if (trylogin) {
			FBmode = true;
			login_failed = false;
			trylogin = false;
		}

		// While blocked, time is held at 0.1, so after unblocking the first action comes about 0.1
		// seconds later.
		if (!FBmode || login_failed ) {
			time = 0.1f;
			return;
		}
		
		if ( time >= 0f ) {
			// In scene 0, or in the last second, time counts down in real time; elsewhere ten
			// times slower, so a 120 reset takes about 1190 seconds to reach 1 and then 1 more
			// second.
			if ( Application.loadedLevel == 0 || time < 1f ) {
				time -= Time.deltaTime;
			} else {
				time -= Time.deltaTime / 10f;
			}
			
			// A queued action skips the rest of the countdown once logged in.
			if ( FB.IsLoggedIn && next_action != string.Empty ) {
				time = -1f;
			} else return;
		} else {
			// The countdown has run out: rearm 3 seconds and do one step of the sequence below.
			time = 3f; 
		}
		
		// Each step runs at most one of init, read login, the queued action, or a refresh.
		if (!FB.IsInitialized) {
			FB.Init(this.OnInitComplete, this.OnHideUnity);
		} else if (!FB.IsLoggedIn) { // Reqest Login...
			// Keeps GetUserData and OnInitComplete from starting requests until LoginReadCallback
			// clears it.
			isInProcess = true;		
			
			List<string> readPermissions = new List<string>() { "email,public_profile,user_friends,user_games_activity" };
			FB.LogInWithReadPermissions(readPermissions.ToArray(), LoginReadCallback);
		} else {
			if (next_action != string.Empty) {
				// BuyPreviousADs stays queued until a first or last name is known and is retried
				// after each 3-second rearm.
				if (next_action == "BuyPreviousADs" && string.IsNullOrEmpty(first_name) && string.IsNullOrEmpty(last_name)) {
				} else {
					SendMessage(next_action);
					next_action = string.Empty;
				}
			} else {
				// AdFeed is set to 1 on the first refresh pass and kept.
				if (PlayerPrefs.GetInt("AdFeed", 0) == 0) {
					PlayerPrefs.SetInt("AdFeed", 1);
					PlayerPrefs.Save();
				}
                try {
					RefreshInviteFriends();
					RefreshScores();
					RefreshRequests();
				} catch (System.Exception) {}
				time = 120f;	
			}
		}
	}

	public void GetUserData() {
		// Fetches the profile only while user_id is unknown and no login or fetch is in progress.
		if (!isInProcess && string.IsNullOrEmpty(user_id)) {
			isInProcess = true;		
			FB.API("/me", HttpMethod.GET, UserDataCallBack);
		}
	}

	void UserDataCallBack(IGraphResult result) {
		if (!string.IsNullOrEmpty(result.RawResult)) {
			FacebookUserInfo info = new FacebookUserInfo(result.RawResult);
			user_id = info.id;
			if (string.IsNullOrEmpty(info.first_name) && string.IsNullOrEmpty(info.last_name)) {
				// Without separate names, the full name is split on spaces: "X Y Z" gives first X
				// and last Y; a single word leaves the last name empty.
				string[] _fields = info.name.Split(" "[0]);
				first_name = _fields[0];
				if (_fields.Length > 1) last_name = _fields[1];
				else last_name = string.Empty;
			} else {
				first_name = info.first_name;
				last_name = info.last_name;
			}
			info = null;
		}
        // Cleared even for an empty reply, so a later GetUserData can retry.
        isInProcess = false;
    }
}
