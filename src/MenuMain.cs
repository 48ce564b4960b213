/*
 * Drives the main menu screen: it switches to sub-menus by deactivating itself, starts a game by
 * spending one heart, and keeps a friends score list and incoming-heart popups in step with
 * Facebook data. The data comes from static fields on FacebookManager, and FixedUpdate polls them
 * every 60th physics step. CreateHighscore parses the scores JSON and RefreshHighscoreItems sorts
 * and draws it, while CheckHeart looks for received hearts. Coroutines send ad-click counts to the
 * game server and then ask it for a gem reward. The gameLoadingStarted flag, once set by Play,
 * blocks the remove-ads popup and the click upload.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using UnityEngine.UI;
using System.Security.Cryptography;
using UnityEngine.Advertisements;
using DG.Tweening;
using System.Linq;

public class MenuMain : MonoBehaviour {

	public MenuButton[] disableBeforeGame;
	public MenuHeartPop heart_send;
	public MenuHeartPop heart_recv;
	public GameObject btn_luckyspin;
	public GameObject btn_luckyspin_free;
	public GameObject points;

	public MenuShop shop;
	public GameObject shopADs;

	public GameObject options;
	public GameObject characters;
	public GameObject missions;
	public GameObject luckyspin;
	public GameObject stats;
	public GameObject highscore;
	public GameObject garfield_fb_rank;
	public GameObject go;
	public GameObject map;
	public GameObject invite_friends;
	public GameObject facebook_login;

	public MenuBuyRemovead popremovead;

	public MenuStatus status;
	public MenuPopupBuy popup_heart;
	public MenuPopupBuy popup_gold;
	public MenuPopupBuy popup_gem;

	public TextMesh txt_bestscore;
	public TextMesh rank_text;

	public GameObject[] prefab_scoreitems;
	/// <summary>
	/// Local y of the first score row; each later row sits 0.8 lower, so row 3 is at 1.65 - 2.4 =
	/// -0.75.
	/// </summary>
	float SCOREITEMS_Y = 1.65f;

	public PopupStatus popupStatus;

	public GameObject daily_reward_button;
	public GameObject daily_reward_prefab;
	public GameObject rate_me_prefab;
	public MenuReward menu_reward;

	public GameObject selfies_manager_pref;
	public GameObject[] objsActivateOnBack;
	public GameObject selfies_manager;

	private TextManager tgm;
	/// <summary>
	/// Stays null until CreateHighscore first runs; RefreshHighscoreItems sorts it in place, so
	/// SendHeartCallbackSuccess and isInHighscore see it in score order.
	/// </summary>
	List<Highscore_item> hiscores;
	/// <summary>
	/// The last scores payload that was parsed; FixedUpdate compares it with
	/// FacebookManager.hiscores so that it reparses only when the payload changes.
	/// </summary>
	string json_highscores;
	/// <summary>
	/// The last requests payload that was examined, used by FixedUpdate and CheckHeart in the same
	/// way.
	/// </summary>
	string json_results;
	List<GameObject> scoreitems;
	GameObject scroll_bg;
	/// <summary>
	/// Starts at -1 so that the first FixedUpdate always writes the rank text.
	/// </summary>
	int prev_rank = -1;

	MissionManager ms;
	/// <summary>
	/// Set by Play before the scene load begins and never cleared here; it stops a second Play, the
	/// remove-ads popup and a pending click upload.
	/// </summary>
	bool gameLoadingStarted;
	/// <summary>
	/// OnEnable runs once before Start, so this flag stops OnEnable's refresh until Start has done
	/// the first one.
	/// </summary>
	bool isStarted = false;
	/// <summary>
	/// Counts FixedUpdate calls down from 60; it starts at 0, so the first check happens on the
	/// first eligible call.
	/// </summary>
	int refreshtimer;

	public class Highscore_item {
		public string name;
		public string id;
		public int score;
		public Highscore_item(string n, int s, string i) {
			name = n;
			score = s;
			id = i;
		}
	}

	/// <summary>
	/// Compares by display name, not by id, and returns false until CreateHighscore has built the
	/// list.
	/// </summary>
	public bool isInHighscore(string name) {
		if (hiscores == null)
			return false;

		for (int i = 0; i < hiscores.Count; i++) {
			if (hiscores [i].name == name) {
				return true;
			}
		}
		return false;
	}

	void InviteFriends() {
		invite_friends.SetActive (true);
		this.gameObject.SetActive (false);
	}
	
	void LoginFacebook(){
		
		if (!Util.IsInternetConnection()) {
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
			return;
		}
		// The FacebookManager flags are set only after a failed login; otherwise the method does
		// nothing apart from the offline check.
		if (FacebookManager.login_failed) {
			FacebookManager.FBmode = true;
			FacebookManager.trylogin = true;
		}
	}

	void ShowAch() {
		
		if (Util.IsInternetConnection()) {
			if (PlayerDataManager.Instance.useGooglePlayServices) {
				GooglePlayCenter.Instance.ShowAchivments ();
			} else {
				iOSPlayCenter.Instance.ShowAchivments ();
			}
		} else {
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
		}
	}

	public void ShowGlobalScore() {
		
		if (!Util.IsInternetConnection()) {
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
			return;
		}
		if (PlayerDataManager.Instance.useGooglePlayServices) {
			GooglePlayCenter.Instance.ShowLeaderBoard ();
		} else {
			iOSPlayCenter.Instance.ShowLeaderBoard ();
		}
	}

	void Awake() {

		// Cleared here and again in Startgame, so every visit to this menu starts with the flag at
		// zero.
		PlayerPrefs.SetInt("LoadingStartPlayed", 0);
	}

	void Start() {

		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (Time.timeScale != 1.0f)
			Time.timeScale = 1.0f;
		isStarted = true;
		tgm = TextManager.Instance;

		// read saved settings
		txt_bestscore.text = tgm.FormatNum (PlayerPrefs.GetInt ("best_score", 0));

		ms = MissionManager.Instance;

		// Set when the click upload runs, because that coroutine ends by starting GetRewardForADs
		// itself; otherwise the reward is requested directly below.
		bool publish_click_at_start = false;

		scroll_bg = highscore.transform.FindChild ("scroll_bg").gameObject;
		Highscore ();

		// if did not buy remove ads, show admob ad
		if (PlayerPrefsM.removead == 0) {

			// The interstitial ad is shown only to players who have not bought ad removal and
			// whose previous level is above 2.
			if (PlayerDataManager.Instance.prev_level > 2) {
				AdmobGameManager.Instance.wasOurTry = false;
				AdmobGameManager.Instance.StartIntersialAd ();
			}
		}
		
		if (null != PlayerDataManager.Instance) {
			StartCoroutine (PlayerDataManager.Instance.LoadShareUrlFromServer ());
		}

		if (PlayerDataManager.Instance.adsUserList.Count > 0) {
			StartCoroutine (PublishClickResultsToServerCoroutine ());
			publish_click_at_start = true;
		}
		if (!publish_click_at_start) {
			StartCoroutine(GetRewardForADs());
		}

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	void OnEnable(){
		tgm = TextManager.Instance;
		shop.main = this.gameObject;

		btn_luckyspin.SetActive (false);
		btn_luckyspin_free.SetActive (false);
		btn_luckyspin.SetActive (true);

		string txt = tgm.FormatNum (PlayerPrefs.GetInt ("best_score", 0));
		if (txt != txt_bestscore.text) {
			txt_bestscore.text = txt;
		}
		points.SetActive(true);
		
		if (Util.IsInternetConnection())
			AchievementsManager.Instance.SyncAchs ();

		// Shows the rate prompt while the player has not rated and show_rate_me is positive;
		// ShowRateMePopup sets show_rate_me to zero, so the prompt appears once for each time the
		// flag is raised.
		if (PlayerPrefs.GetInt ("rated") == 0 && PlayerPrefs.GetInt ("show_rate_me") > 0) {
			ShowRateMePopup ();
		}

		// Runs when the menu is shown again after Start, for example on returning from a sub-menu,
		// so the scores and the click upload are refreshed.
		if (isStarted) {
			
			Highscore ();
			StartCoroutine (PublishClickResultsToServerCoroutine ());
		}
	}

	void FixedUpdate() {

		int rank = ms.getCurrentRank ();
		// The label is rewritten only when the rank changes, which avoids reassigning TextMesh
		// text on every step.
		if (prev_rank != rank) {
			prev_rank = rank;
			rank_text.text = rank.ToString ();
		}

		string txt = tgm.FormatNum (PlayerPrefs.GetInt ("best_score", 0));
		if (txt != txt_bestscore.text) {
			txt_bestscore.text = txt;
		}

		// While either heart popup is open, the remove-ads popup and the periodic refresh are both
		// held back.
		if (heart_recv.gameObject.activeInHierarchy)
			return;
		if (heart_send.gameObject.activeInHierarchy)
			return;
		
		// Consumes the needpop flag once, hides this menu and gives the popup this object so that
		// it can return here.
		if (AdmobGameManager.needpop && !gameLoadingStarted) {
			AdmobGameManager.needpop = false;

			this.gameObject.SetActive(false);

			popremovead.mainmenu = this.gameObject;
			popremovead.gameObject.SetActive(true);

			return;

		}
	
		// The static payloads are checked every 60th call, and each parse function runs only when
		// its payload differs from the one last handled.
		refreshtimer--;
		if (refreshtimer <= 0) {
			refreshtimer = 60;
			if (FacebookManager.hiscores != json_highscores) {
				CreateHighscore (FacebookManager.hiscores);
			}
			if (FacebookManager.requests != json_results) {
				CheckHeart ();
			}
		}
	}

	void CheckHeart() {
		string j = FacebookManager.requests;
		// Payloads of 5 characters or fewer are ignored, and json_results then keeps its old
		// value.
		if (j != null && j.Length > 5)
		if (j != json_results) {
			// Stored before parsing so that the same payload is not scanned again.
			json_results = j;
			var dict = Json.Deserialize(j) as Dictionary<string, object>;
			List <object> l = null;
			// A payload without a "data" key leaves l null, and nothing is shown.
			try {
				l = dict ["data"] as List<object>;
			} catch(KeyNotFoundException) {

			}
			if (l != null) {
				for(int i = 0; i < l.Count; i++) {
					var d = l[i] as Dictionary<string, object>;
					var app = d["application"] as Dictionary<string, object>;
					var from = d["from"] as Dictionary<string, object>;
					string ns = (string)app["namespace"];
					string name;
					string id;
					if (ns == "garfieldnyc_smogbust") {
						string data = (string)d["data"];
						string rid = (string)d["id"];
						id = (string)from["id"];
						name = (string)from["name"];
						// Each request id is recorded in PlayerPrefs under "heart_id_" + id, so a
						// given heart opens the receive popup only once across sessions.
						if (data.Contains("object:heart") && PlayerPrefs.GetInt ("heart_id_" + rid, 0) == 0) {
							heart_recv.gameObject.SetActive (true);
							heart_recv.Setup(name, id);
							PlayerPrefs.SetInt("heart_id_" + rid, 1);
							PlayerPrefs.Save();
							// At most one popup opens per payload; any further unseen hearts in
							// the same payload wait until FacebookManager.requests changes.
							return;
						}
					}
				}
			}
		}
	}

	void ShowMissions(){
		missions.SetActive (true);
		missions.GetComponent<MenuMission> ().Setup ();
		this.gameObject.SetActive (false);
	}

	void OpenShop(){
		shop.gameObject.SetActive (true);
		this.gameObject.SetActive (false);
	}

	void OpenShopADs(){
		if (!Util.IsInternetConnection()) {
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
			return;
		}
		// The ad shop needs a Facebook login; otherwise next_action is stored before the login
		// flags are raised.
		if (FB.IsLoggedIn) {
			shopADs.SetActive (true);
			points.SetActive (false);
			this.gameObject.SetActive (false);
		} else {
			FacebookManager.Instance.next_action = "OpenADshop";
			LoginFacebook();
		}
	}

	void OpenCharacters(){
		characters.SetActive (true);
		this.gameObject.SetActive (false);
	}

	void OpenOptions(){
		options.SetActive (true);
		this.gameObject.SetActive (false);
	}

	IEnumerator Startgame(){

		status.PlayHearthAnim ();
		points.SetActive (false);

		// The menu buttons are disabled during the 2-second wait before the scene load.
		for (int i = 0; i < disableBeforeGame.Length; i++)
			disableBeforeGame [i].disabled = true;

		yield return new WaitForSeconds(2f);
		// The tip and its localized label are saved to PlayerPrefs before the "loading" scene is
		// loaded.
		PlayerPrefs.SetString("loadingtip", MissionManager.Instance.GetTip());
		PlayerPrefs.SetString("tip_localized", TextManager.Instance.GetLoc("@tip"));
		PlayerPrefs.SetInt("LoadingStartPlayed", 0);
		PlayerPrefs.Save();
		yield return Application.LoadLevelAsync("loading");
		
	}

	void OpenMapMenu(){
		map.SetActive (true);
		this.gameObject.SetActive (false);
	}

	void Play(){
		if (gameLoadingStarted)
			return;
		// A game starts only when ModHearts(-1) succeeds; otherwise the heart purchase popup opens
		// and is given this object to return to.
		if (ShopManager.ModHearts (-1)) {
			gameLoadingStarted = true;
			StartCoroutine(Startgame());
		} else {
			popup_heart.main = this.gameObject;
			popup_heart.gameObject.SetActive(true);
		}
	}


	void LuckySpin(){
		this.gameObject.SetActive (false);
		luckyspin.SetActive (true);
	}

	void CreateHighscore(string json) {

		// Returning early here leaves json_highscores unchanged, so the next refresh tries again
		// after the heart popup closes.
		if (heart_recv.gameObject.activeInHierarchy)
			return;
		if (heart_send.gameObject.activeInHierarchy)
			return;

		if (hiscores == null)
			hiscores = new List<Highscore_item> ();

		// A short or null payload keeps the previous list and only redraws it.
		if (json != null && json.Length > 5) {
			hiscores.Clear ();
			json_highscores = json;
			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			List <object> l = dict["data"] as List<object> ;
			for(int i = 0; i < l.Count; i++) {
				var d = l[i] as Dictionary<string, object>;
				var user = d["user"] as Dictionary<string, object>;
				int s = Convert.ToInt32(d["score"]);
				string fbid = (string)user["id"];
				// For the player's own row, myscore keeps the server value while the row shows the
				// higher local best, e.g. server 1200 and local 1500 gives myscore 1200 and a
				// displayed 1500.
				if (fbid == FacebookManager.user_id) {
					FacebookManager.myscore = s;

					// if in-game score is more than highscore score
					if(PlayerPrefs.GetInt("best_score", 0) > s)
						s = PlayerPrefs.GetInt ("best_score", 0);
				}

				hiscores.Add(new Highscore_item(
					(string)user["name"], s, fbid));

			}


		}

		RefreshHighscoreItems();
	}
	void SendHeart(string id) {
		FacebookManager.Instance.SendHeart (id);
	}
	/// <summary>
	/// The name stays empty when the id is not in the list; if several rows share the id, the last
	/// match wins.
	/// </summary>
	void SendHeartCallbackSuccess(string id) {
		// update scoreboard
		RefreshHighscoreItems();
		string name = string.Empty;
		for(int i = 0; i < hiscores.Count; i++)
			if (hiscores[i].id == id) {
			name = hiscores[i].name;
			}
		heart_send.gameObject.SetActive (true);
		heart_send.Setup (name, id);
	}
	void RefreshHighscoreItems() {

		if (null == scroll_bg) {
			scroll_bg = highscore.transform.FindChild ("scroll_bg").gameObject;
		}

		// login facebook to use
		Transform facescorelist = highscore.transform.FindChild ("scroll_list");
		// When login has failed or there is no connection, the login panel replaces the list and
		// the scroll background.
		if(FacebookManager.login_failed || !Util.IsInternetConnection()) {
			facebook_login.SetActive(true);
			facescorelist.gameObject.SetActive(false);
			scroll_bg.SetActive(false);
			return;
		}
		
		facebook_login.SetActive(false);
		facescorelist.gameObject.SetActive(true);
		
		if (scoreitems == null) {
			scoreitems = new List<GameObject>();
		}
		
		Vector3 pos = Vector3.zero;

		// sort highscore
		for(int i = 0; i < hiscores.Count; i++) {
			for(int j = 0; j < hiscores.Count - i - 1; j++) {
				if(hiscores[j].score < hiscores[j+1].score) {
					Highscore_item tmp = hiscores[j];
					hiscores[j] = hiscores[j+1];
					hiscores[j+1] = tmp;
				}
			}
		}
		
		for(int i = 0; i < hiscores.Count; i++) {
			try {
				// Rows 0–2 use prefabs 0–2, and later rows alternate: row 3 (odd) uses prefab 4,
				// row 4 uses 3, row 5 uses 4.
				int pi = i;
				if(pi > 2)
				if(pi % 2 == 0)
					pi = 3;
				else
					pi = 4;

				// Rows are created only when the list grows and are reused by index afterwards, so
				// a reused row keeps the prefab chosen when it was created.
				if(i >= scoreitems.Count) {
					scoreitems.Add(Instantiate(prefab_scoreitems[pi]));
				}
				GameObject item = scoreitems[i];

				item.transform.GetComponent<MenuHeartSentTimer>().Activate(hiscores[i].id, this.gameObject);

				if(!item.activeInHierarchy)
					item.SetActive(true);
				item.transform.FindChild("user_name").GetComponent<TextMesh>().text = hiscores[i].name;
				item.transform.FindChild("user_score").GetComponent<TextMesh>().text = tgm.FormatNum(hiscores[i].score);
				item.transform.FindChild("user_score_shadow").GetComponent<TextMesh>().text = tgm.FormatNum(hiscores[i].score);
				// Only rows from the fourth onward get a rank number, e.g. row 3 shows "4".
				if(i > 2)
				item.transform.FindChild("user_rank").GetComponent<TextMesh>().text = string.Empty + (i + 1);

				ImageCache.Instance.GetImage(hiscores[i].id, item.transform.FindChild("user_pic").GetComponent<Renderer>().material);
				
				// The position is set only when a row is first attached to the list, so reused
				// rows keep their original slot.
				if(item.transform.parent != facescorelist) {
					item.transform.parent = facescorelist;
					pos.y = SCOREITEMS_Y - 0.8f*i;
					item.transform.localPosition = pos;
				}
			} catch (System.Exception e) {
				Debug.LogWarning(e.ToString());
			}
		}
		
		// Rows left over from a longer earlier list are hidden rather than destroyed.
		for(int i = hiscores.Count; i < scoreitems.Count; i++) {
			if(scoreitems[i].activeInHierarchy)
				scoreitems[i].SetActive(false);
		}

		ScrollBox scroll = scroll_bg.GetComponent<ScrollBox>();
		// With more than 5 entries the scroll limit grows by 0.8 per extra row; 8 entries give
		// maxy = 3 × 0.8 + miny − 1 = miny + 1.4. With 5 or fewer, maxy is left as it is and the
		// scroll background is hidden.
		float n = (float)(hiscores.Count - 5);
		if (n < 0f) {
			n = 0f;
		}
		else {
			scroll.maxy = n * 0.8f + scroll.miny - 1f;
		}

		if (hiscores.Count > 5) {
			scroll_bg.SetActive (true);
		} else {
			scroll_bg.SetActive (false);
			
		}
	}
	
	void Highscore() {

		highscore.SetActive (true);

		Transform facescorelist = highscore.transform.FindChild("scroll_list");
		// Shows the login panel until a scores payload exists and login has not failed; payloads
		// of 10 characters or fewer are not parsed here.
		if(FacebookManager.hiscores == null || FacebookManager.login_failed) {
			facebook_login.SetActive(true);
			facescorelist.gameObject.SetActive(false);
			return;
		}
		
		facebook_login.SetActive(false);
		facescorelist.gameObject.SetActive(true);

		if (FacebookManager.hiscores != null && FacebookManager.hiscores.Length > 10) {
			CreateHighscore(FacebookManager.hiscores);
		}

	}


	void ResetAll() {
		// Mission data is reinitialised by sending "Awake" after the wipe, so it runs against
		// empty prefs; the save and PlayerPrefsM sync follow.
		PlayerPrefs.DeleteAll();
		MissionManager.Instance.SendMessage("Awake");
		PlayerPrefs.Save();
		PlayerPrefsM.Sync();
	}

	void Stats(){
		stats.SetActive (true);
		this.gameObject.SetActive (false);
	}

	void ShowSelfies() {
		selfies_manager = Instantiate(selfies_manager_pref);
		selfies_manager.transform.position = selfies_manager_pref.transform.position;
		selfies_manager.SetActive(true);
		var pcam = selfies_manager.GetComponentInChildren<WebCamPhotoCamera>();
		pcam.objsActivateOnBack = objsActivateOnBack;

	}

	IEnumerator CameraPermission() {
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		if (Application.HasUserAuthorization(UserAuthorization.WebCam))
		{
			selfies_manager = Instantiate(selfies_manager_pref);
			selfies_manager.transform.position = selfies_manager_pref.transform.position;
			selfies_manager.SetActive(true);
			var pcam = selfies_manager.GetComponentInChildren<WebCamPhotoCamera>();
			pcam.objsActivateOnBack = objsActivateOnBack;
		} else {
			popupStatus.ShowStatus("Please, give access to Camera");
		}
	}

	void GetDailyBonus() {
		if (Util.IsInternetConnection()) {
			// A DateTime.MinValue from UnbiasedTime means its time is not yet available, so the
			// bonus is refused with a message.
			if (UnbiasedTime.Instance.Now() == DateTime.MinValue) {
				popupStatus.ShowStatus(TextManager.Instance.GetLoc("@time_is_syncing_with_server"));
				return;
			}
			GameObject rewardButton = Instantiate(daily_reward_prefab);
			rewardButton.transform.parent = this.transform.parent;
			rewardButton.transform.localPosition = daily_reward_prefab.transform.localPosition;
			MenuDailyBonus bonus_button = rewardButton.GetComponent<MenuDailyBonus>();
			bonus_button.main = this.gameObject;
			bonus_button.popupStatus = popupStatus;
			bonus_button.reward = menu_reward;
			
			this.gameObject.SetActive (false);
		} else {
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet_daily_reward"));
		}
	}

	void ShowRateMePopup() {
		// Clearing the flag first keeps OnEnable from opening a second prompt when the menu
		// returns.
		PlayerPrefsM.setInt ("show_rate_me", 0);
		GameObject rateMeButton = Instantiate(rate_me_prefab);
		rateMeButton.transform.parent = this.transform.parent;
		rateMeButton.transform.localPosition = rate_me_prefab.transform.localPosition;
		MenuRateMe rate_me_button = rateMeButton.GetComponent<MenuRateMe>();
		rate_me_button.main = this.gameObject;
		
		this.gameObject.SetActive (false);
	}

	IEnumerator PublishClickResultsToServerCoroutine() {
		if (Util.IsInternetConnection()) {
			yield return new WaitForSeconds(1f);
			// Abandons the upload if a game began during the one-second wait; in that case neither
			// the reward request nor the local-click steps below run.
			if (gameLoadingStarted) {
				yield break;
			}

			for (int i = 0; i < PlayerDataManager.Instance.adsUserList.Count; i++) {

				if (PlayerDataManager.Instance.adsUserList[i].clicks < 1) continue;

				// The server receives the entry's clicks plus the clicks of every unsynced local
				// record with the same id; 3 plus local 2 and 1 sends 6.
				int clicks = PlayerDataManager.Instance.adsUserList [i].clicks;
				for (int j = 0; j < PlayerDataManager.Instance.localUnsyncedADsData.Count; j++) {
					if (PlayerDataManager.Instance.adsUserList [i].id.Equals (PlayerDataManager.Instance.localUnsyncedADsData [j].id)) {
						clicks += PlayerDataManager.Instance.localUnsyncedADsData[j].clicks;
					}
				}

				WWWForm form = new WWWForm();
				form.AddField ("user_fb_id", PlayerDataManager.Instance.adsUserList[i].id);
				form.AddField ("clic_nb", clicks);
				WWW request = new WWW(Constants.SERVER_URL + "addAdClick.php", form);
				yield return request;
				try {
					// An entry is marked synced only when the request reports no error.
					if (string.IsNullOrEmpty(request.error)) {
						PlayerDataManager.Instance.adsUserList[i].synced = true;
					}
				} catch (Exception e) {
					
				}

				if( request != null ) request.Dispose();
				request = null;
			}
			yield return 0;
			// Requests the gem reward only after all the uploads, and only when online.
			StartCoroutine(GetRewardForADs());
		}
		// These two steps also run when there was no connection at the start.
		StartCoroutine(PublishMyClickResultsToServerCoroutine());
		PlayerDataManager.Instance.SetLocalClickResults ();
	}

	IEnumerator PublishMyClickResultsToServerCoroutine() {
		if (FB.IsLoggedIn && Util.IsInternetConnection() && PlayerDataManager.Instance.overallClicks > 0) {
			WWWForm form = new WWWForm();
			form.AddField ("user_fb_id", FacebookManager.user_id);
			form.AddField ("clic_nb", PlayerDataManager.Instance.overallClicks);
			WWW request = new WWW (Constants.SERVER_URL + "addUserClick.php", form);
			yield return request;
			try {
				if (string.IsNullOrEmpty (request.error)) {
					// The counter is reset only after a successful send, so after a failure the
					// total is sent again next time.
					PlayerDataManager.Instance.overallClicks = 0;
				}
			} catch (Exception e) {
				
			}

			if( request != null ) request.Dispose();
			request = null;
		}
	}

	IEnumerator GetRewardForADs() {

		// Without a Facebook user id or a connection there is nothing to ask for.
		if (!Util.IsInternetConnection () || string.IsNullOrEmpty (FacebookManager.user_id)) {
			yield break;
		}

		WWWForm form = new WWWForm ();
		form.AddField ("user_fb_id", FacebookManager.user_id);
		
		WWW www_req = new WWW (Constants.SERVER_URL + "rewardGemsForAdCancelled.php", form);
		yield return www_req;

		try {
			if (string.IsNullOrEmpty (www_req.error)) {
				string result = Util.ClearResponse (www_req.text);
				if (!string.IsNullOrEmpty (result)) {
					System.Collections.IDictionary dict = (ANMiniJSON.Json.Deserialize (result)) as System.Collections.IDictionary;
					System.Collections.IList list = dict ["data"] as System.Collections.IList;
					// Only the first element of "data" is read; a missing key or bad JSON falls
					// into the catch and shows nothing.
					System.Collections.IDictionary res = list [0] as System.Collections.IDictionary;
					
					int amount_of_gems = int.Parse(res["reward_gems"].ToString());
					// The reward popup opens only for a positive gem count.
					if (amount_of_gems > 0) {
						menu_reward.gameObject.SetActive(true);
						menu_reward.ShowWithAdsImg(MenuReward.TYPE.GEM, amount_of_gems);
					}
				}
			}
		} catch (Exception e) {
			
		}
		
		if( www_req != null ) www_req.Dispose();
		www_req = null;
	}

}
