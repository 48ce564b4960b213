/*
 * Shows the end-of-run result screen. Start totals the run once and writes lifetime stats, best
 * distance, previous score, coins and the friend bonus to PlayerPrefs. It also picks the
 * fireworks, the music and any shooting-outcome popup. FixedUpdate then counts the displayed
 * score, distance, bonus and gold up in stages held in state, saves a new best score and, once the
 * player is logged in, reports it to Google Play. Ready leaves for the map, the same scene or
 * scene 1, depending on show_final_shooting. The Facebook share methods share is_sharing and
 * image_for_share so that one share runs at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuResult : MonoBehaviour
{
	/// <summary>
	/// One friend's leaderboard entry kept by Start; the constructor takes name, score and id in
	/// that order, not the field order.
	/// </summary>
	public class Highscore_item
	{
		public string name;
		public string id;
		public int score;

		public Highscore_item (string n, int s, string i)
		{
			name = n;
			score = s;
			id = i;
		}
	}

	public GameObject result;
	public MenuMission mission;

	public GameObject new_record_prefab;

	public TextMesh txt_best;
	public TextMesh txt_score;
	public TextMesh txt_score_s;
	public TextMesh txt_distance;
	public TextMesh txt_bonus;
	public TextMesh txt_goldp;
	public TextMesh txt_gold;
	public TextMesh txt_previous;
	public TextMesh txt_friendbonnus;
	public GameObject[] friends;
	public GameObject fireworks_particles;
    public GameObject btn_share;
    public GameObject image_for_share_pref;
	public GameObject hud;
	public GameObject menuscore;
	public GameObject stats;
	public MenuShop shop;
	public MenuPopupBuy popup_gold;
	public PopupStatus popup_status;
	private GameObject image_for_share;

	/// <summary>
	/// Counting stage used by FixedUpdate: 0 counts score only, 1 distance, 2 bonus, 3 final gold.
	/// It advances one step on each tick in which the score counter did not move.
	/// </summary>
	int state;
	float timer;
	int score;
	int trgscore;
	int distance;
	int trgdistance;
	int bonus;
	int trgbonus;
	int best;
	int trggold;
	int gold;
	int coinsp;
	[HideInInspector]
	public int allscore;
	[HideInInspector]
	public int alldistance;
	/// <summary>
	/// Last values written to the texts; starting at -1 forces the first FixedUpdate to fill every
	/// text, since the counters start at 0.
	/// </summary>
	int prev_score;
	int prev_dist;
	int prev_bonus;
	int prev_gold;
	int friendbonus;

	public static MenuResult Instance;

	TextManager tgm;

	void OnEnable ()
	{
		// Points the static Instance at the most recently enabled result screen.
		Instance = this;
	}

	private List<Highscore_item> hiscores;
	bool gpcsent;
	private bool won_or_best_score;
	private bool is_sharing;

	/// <summary>
	/// Value read from the show_final_shooting key: 1 leads to the won popup, 2 to the lost popup,
	/// 3 to the diploma. It is kept after the key is deleted so Ready can route to the map.
	/// </summary>
	private int show_final_shooting;

	// Use this for initialization
	void Start ()
	{
        is_sharing = false;
        won_or_best_score = false;
		gpcsent = false;

		tgm = TextManager.Instance;
		Player.Instance.game_running = false;
		prev_dist = -1;
		prev_score = -1;
		prev_gold = -1;
		prev_bonus = -1;

		menuscore.SetActive (true);
		state = 0;

		trgscore = Player.Instance.score;
		best = PlayerPrefs.GetInt ("best_score");

		alldistance = (int)Player.Instance.distance;
		
		txt_best.text = tgm.FormatNum (best);

		// The previous score is read and shown here, before Start overwrites that key with this
		// run's total further down.
		txt_previous.text = tgm.FormatNum (PlayerPrefs.GetInt ("previous_score"));

		mission.Setup ();
		hud.SetActive (false);
		shop.main = gameObject;

		tgm.Localize (transform);

		// Per-character coin bonus percent, keyed by the stored character name, default 0.
		coinsp = PlayerPrefs.GetInt (PlayerPrefs.GetString ("character") + "_coinspercent", 0);
		txt_goldp.text = tgm.FormatNum (coinsp, "%");

		// distance_all accumulates every run; a distance above distance_best replaces it and
		// counts as a best for the fireworks.
		PlayerPrefs.SetInt ("distance_all", PlayerPrefs.GetInt ("distance_all", 0) + alldistance);
		if (alldistance > PlayerPrefs.GetInt ("distance_best", 0)) {
			PlayerPrefs.SetInt ("distance_best", alldistance);
			won_or_best_score = true;
		}

		// Example: bonus 20, distance 300 and score 1500 give 200 + 3000 + 1500 = 4700, so
		// initgold is 47. With coinsp 10, gold is (int)(47 + 4.7) = 51. Gold is taken before the
		// district bonus below is added, so that bonus earns no coins.
		allscore = (Player.Instance.bonus * 10) + (alldistance * 10) + Player.Instance.score;
		int initgold = allscore / 100;
		gold = (int)(initgold + (initgold * (coinsp / 100.0f)));
		txt_gold.text = "" + gold;

		PlayerPrefs.SetInt ("gold_all", PlayerPrefs.GetInt ("gold_all", 0) + gold);

		// District completion bonus: district 2 adds 5000, 3 adds 15000, 4 adds 30000, 5 adds
		// 45000, and any other district adds nothing. It goes into both the final total and the
		// first counting target.
		int addscore = 0;
		if (Player.Instance.CurrentLvl == 2) {
			addscore = 5000;
		} else if (Player.Instance.CurrentLvl == 3) {
			addscore = 15000;
		} else if (Player.Instance.CurrentLvl == 4) {
			addscore = 30000;
		} else if (Player.Instance.CurrentLvl == 5) {
			addscore = 45000;
		}
		allscore += addscore;
		trgscore += addscore;

		PlayerPrefs.SetInt ("previous_score", allscore);
		if (best < allscore) {
			won_or_best_score = true;
		}
		PlayerPrefsM.setInt ("coins", PlayerPrefsM.coins + gold);

		// All friend slots start hidden and stay hidden when no leaderboard data is present.
		for (int i = 0; i < friends.Length; ++i) {
			friends [i].SetActive (false);
		}

		string hiscores_text = FacebookManager.hiscores;
		friendbonus = 0;

		// Texts of ten characters or fewer count as no data. The JSON must hold a data list whose
		// entries carry a score and a user with id and name.
		if (hiscores_text != null && hiscores_text.Length > 10) {
			List<Highscore_item> hiscores = new List<Highscore_item> ();

			var dict = Facebook.MiniJSON.Json.Deserialize (hiscores_text) as Dictionary<string, object>;
			var list = dict ["data"] as List<object>;

			for (int i = 0; i < list.Count; ++i) {

				var hiscore_entry = list [i] as Dictionary<string, object>;
				var user = hiscore_entry ["user"] as Dictionary<string, object>;
				int score = Convert.ToInt32 (hiscore_entry ["score"]);
				string hid = (string)user ["id"];
				// Only friends this run beat are kept, never the player's own entry.
				if (score < allscore && hid != FacebookManager.user_id) {
					Highscore_item item = new Highscore_item ((string)user ["name"], score, (string)user ["id"]);
					hiscores.Add (item);
				}
			}

			// Slots fill in list order; each filled slot loads that friend's picture and adds 150
			// to the displayed friend bonus. Example: 3 slots and 5 beaten friends show 3 faces
			// and 450.
			for (int i = 0; i < friends.Length; ++i) {
				if (i < hiscores.Count) {
					ImageCache.Instance.GetImage (hiscores [i].id, friends [i].GetComponent<SpriteRenderer> ());
					friendbonus += 150;
				}
				friends [i].SetActive (i < hiscores.Count);
			}
		}

		txt_friendbonnus.text = "" + friendbonus;

		show_final_shooting = PlayerPrefs.GetInt ("show_final_shooting");

		if (show_final_shooting == 1) {

			// On a win the next district key is stored and that district is opened, up to district
			// 5.
			if (Player.Instance.CurrentLvl < 5) {
				PlayerPrefs.SetString ("next_level_str", "game_garfield_district_" + (Player.Instance.CurrentLvl + 1));
				PlayerPrefsM.setInt ("district_opened_" + (Player.Instance.CurrentLvl + 1), 1);
			}
			Hud.Instance.CreateShootingWonPopup ();
			won_or_best_score = true;
		} else if (show_final_shooting == 2) {
			Hud.Instance.CreateShootingLostPopup ();
		} else if (show_final_shooting == 3) {

			CreateDiploma ();

            won_or_best_score = true;
		}

		// Deleting the key makes the outcome apply to this one result screen; the field still
		// holds it for Ready.
		PlayerPrefs.DeleteKey ("show_final_shooting");

		PlayerPrefs.Save();

		MissionManager.Instance.AddGamePlayed ();
		MissionManager.Instance.AddCollectCoins (gold);
		MissionManager.Instance.ClearOneLevelMissions ();

        // Fireworks mark a new best distance or score, a won shooting, or a diploma.
        if (won_or_best_score) {
            fireworks_particles.SetActive(true);

            Game.Instance.PlayResultMusic(false);
        } else {

            Game.Instance.PlayResultMusic(true);
        }

		if (Util.IsInternetConnection()) {
			AchievementsManager.Instance.SyncAchs ();
		}

		//unity analytics
		if (null != UnityAnalyticsIntegration.Instance) {
			UnityAnalyticsIntegration.Instance.TrackCompleteDistrict (Player.Instance.CurrentLvl);
		}
	}

	/// <summary>
	/// Places the map prefab under the Hud at local depth 18.5; CreateDiploma does the same for the
	/// diploma and also records diploma_shown.
	/// </summary>
	void CreateMap ()
	{
		//load map and show it, also will show message and the go to continue
		GameObject map = Instantiate (Hud.Instance.menu_map_pref);
		map.transform.parent = Hud.Instance.transform;
		map.transform.localPosition = new Vector3 (0.0f, 0.0f, 18.5f);
	}

	void CreateDiploma ()
	{
		PlayerPrefsM.setInt ("diploma_shown", 1);
		GameObject diploma = Instantiate (Hud.Instance.menu_diploma_pref);
		diploma.transform.parent = Hud.Instance.transform;
		diploma.transform.localPosition = new Vector3 (0.0f, 0.0f, 18.5f);
	}

	public void ShowStat ()
	{
		stats.SetActive (true);
		gameObject.SetActive (false);
	}

	public void CloseStats ()
	{
		stats.SetActive (false);
	}

	public void OpenShop ()
	{
		gameObject.SetActive (false);
		shop.gameObject.SetActive (true);
	}

	public void NeedGold ()
	{

		popup_gold.gameObject.SetActive (true);
		popup_gold.main = gameObject;
	}

	void Ready ()
	{
		// Any shooting outcome goes to the map; a run in shooting mode reloads the current scene;
		// otherwise scene 1 is loaded.
		if (show_final_shooting > 0) {
			CreateMap ();
		} else if (Player.Instance.shooting_mode) {
			Application.LoadLevel (Application.loadedLevel);
		} else {
			gameObject.SetActive (false);

			if (AdmobGameManager.Instance != null && Util.IsInternetConnection ()) {
				AdmobGameManager.Instance.showOnLoad = true;
			}

			// The parent camera clears to black and its far plane sits 0.1 past the near plane, so
			// almost nothing is drawn while scene 1 loads.
			Camera cam = transform.parent.GetComponent<Camera> ();
			cam.clearFlags = CameraClearFlags.SolidColor;
			cam.backgroundColor = Color.black;
			cam.farClipPlane = cam.nearClipPlane + 0.1f;

			Application.LoadLevel (1);
		}

		gameObject.SetActive (false);
	}

	/// <summary>
	/// Each counter steps toward its target several times per tick, more steps when the gap is
	/// larger. Once it is within one step it snaps to the target. Distance and bonus snap only
	/// after their stage begins, so they stay at 0 until then; gold keeps its total.
	/// </summary>
	void FixedUpdate ()
	{
		// Example: trgscore 3000 and score 0 give 3000/750 = 4, so five steps of 100 add 500 this
		// tick. Once score is within 100 of the target no step runs and it snaps.
		bool score_moved = false;
		for (int i = 0; i <= (trgscore - score) / 750; ++i) {
			if (score < trgscore - 100) {
				score += 100;
				score_moved = true;
			}
		}
		if (!score_moved)
			score = trgscore;

		bool distance_moved = false;
		// Same scheme with steps of 10 and one extra step per 100 of gap: a gap of 500 adds 60 per
		// tick.
		for (int i = 0; i <= (trgdistance - distance) / 100; ++i) {
			if (distance < trgdistance - 10) {
				distance += 10;
				distance_moved = true;
			}
		}
		if (state > 0 && !distance_moved)
			distance = trgdistance;

		bool bonus_moved = false;
		for (int i = 0; i <= (trgbonus - bonus) / 50; ++i) {
			if (bonus < trgbonus - 10) {
				bonus += 10;
				bonus_moved = true;
			}
		}
		if (state > 1 && !bonus_moved)
			bonus = trgbonus;


		// gold starts at its computed total and trggold at 0, so before stage 3 the gap is
		// negative, no step fires and gold is left as is.
		bool gold_moved = false;
		for (int i = 0; i <= (trggold - gold) / 350; ++i) {
			if (gold < trggold - 50) {
				gold += 50;
				gold_moved = true;
			}
		}
		if (state > 2 && !gold_moved)
			gold = trggold;

		// Stages chain off the score counter. Each time it settles, the next part is added to its
		// target, so score climbs by the distance part and then the bonus part until it reaches
		// allscore.
		if (!score_moved) {
			switch (state) {
			case 0:
				// Example: alldistance 300 adds 3000; the clamp keeps the target from passing
				// allscore.
				trgscore += alldistance * 10;
				if (trgscore > allscore) {
					trgscore = allscore;
				}
				trgdistance = alldistance;

				state++;

				// Posted only when this run's total beats the stored best. This check runs before
				// the new best is saved lower down.
				if (FacebookManager.Instance != null && best < allscore) {
					FacebookManager.Instance.PublishMyScore (allscore);
				}
				break;

			case 1:
				trgscore += Player.Instance.bonus * 10;
				if (trgscore > allscore) {
					trgscore = allscore;
				}
				trgbonus = Player.Instance.bonus;
				state++;
				break;

			case 2:
				// Stage 2 re-reads the coin percent and fixes the gold target at the current gold,
				// which lets gold snap from the next tick on.
				coinsp = PlayerPrefs.GetInt (PlayerPrefs.GetString ("character") + "_coinspercent", 0);
				trggold = gold;
				state++;
				break;

			case 3:
				// End of the line
				break;
			}
		}

		// Texts are rewritten only when a value changed since the last tick.
		if (prev_score != score) {
			txt_score.text = tgm.FormatNum (score);
			txt_score_s.text = tgm.FormatNum (score);
			prev_score = score;
		}

		if (prev_dist != distance) {
			txt_distance.text = tgm.FormatNum (distance, " m x 10");
			prev_dist = distance;
		}

		if (prev_bonus != bonus) {
			txt_bonus.text = tgm.FormatNum (bonus, " x 10");
			prev_bonus = bonus;
		}

		if (prev_gold != gold) {
			txt_gold.text = tgm.FormatNum (gold);
			prev_gold = gold;
		}

		// After the first tick that finds allscore above best, best equals allscore, so the record
		// is saved and the popup is created just once per screen.
		if (best < allscore) {
			best = allscore;
			PlayerPrefsM.setInt ("best_score", best);

			txt_best.text = tgm.FormatNum (best);
			CreateNewRecordPopup ();
		}

		// With Google Play services on, the report waits tick by tick until the player is logged
		// in, and gpcsent then stops further reports. Without the services it is marked sent at
		// once. The leaderboard score is only raised, never lowered.
		if (!gpcsent) {
			if (PlayerDataManager.Instance.useGooglePlayServices) {
				if (GooglePlayCenter.Instance == null || !GooglePlayCenter.Instance.isLoggedIn ()) {
                    return;
                }
			}

			gpcsent = true;

			if (PlayerDataManager.Instance.useGooglePlayServices) {
				GooglePlayCenter gpc = GooglePlayCenter.Instance;

				if (allscore > gpc.GetMyScore ()) {
					gpc.SetMyScore (allscore);
				}
			}
		}
	}

    /// <summary>
    /// Spawns the new record popup under this screen at the prefab's own local position. It is
    /// given this screen, the Hud's shared and connecting popups and the status popup.
    /// </summary>
    private void CreateNewRecordPopup() {
        GameObject popup = GameObject.Instantiate(new_record_prefab);
        popup.transform.parent = transform;
        popup.transform.localPosition = new_record_prefab.transform.localPosition;
        popup.name = new_record_prefab.name;

        var recordScript = popup.GetComponent<MenuRecord>();
        recordScript.menu_result = this;
        recordScript.pop_facebookshared = Hud.Instance.pop_facebookshared;
        recordScript.pop_conn = Hud.Instance.pop_conn;
        recordScript.popupStatus = popup_status;
    }

	/// <summary>
	/// Needs a connection and a FacebookManager, and the share image is created once and reused.
	/// is_sharing blocks new shares until ImageSharedSuccess or ImageSharedError clears it.
	/// </summary>
	private void FacebookShare()
	{
		if (Util.IsInternetConnection() == true)
		{
			if (FacebookManager.Instance != null && !is_sharing) {
				if (null == image_for_share) {
					image_for_share = Instantiate (image_for_share_pref);
					image_for_share.transform.parent = transform;
					image_for_share.transform.localPosition = image_for_share_pref.transform.localPosition;
					image_for_share.name = image_for_share_pref.name;
				}

				if (null != image_for_share) {
					image_for_share.SetActive (true);
				}

				is_sharing = true;
				FacebookManager.login_failed = true;
				FacebookManager.Instance.next_action = string.Empty;
				// The localized template is filled with the formatted total, the district's
				// localized name and the game name.
				FacebookManager.Instance.post_message = string.Format (
					TextManager.Instance.GetLoc("@fb_post_text_score"),
					tgm.FormatNum(this.allscore),
					TextManager.Instance.GetLoc("@district_" + Player.Instance.CurrentLvl),
					Constants.GAME_NAME);
				FacebookManager.Instance.param = "result";
				FacebookManager.Instance.ShareScreen(); 
			} else {
				this.popup_status.ShowStatus(TextManager.Instance.GetLoc("@fb_share_error"));
			}
		} else {
			this.popup_status.gameObject.SetActive (true);
			this.popup_status.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
		}
	}

	/// <summary>
	/// Swaps the Hud connecting popup for a status popup without a close button.
	/// </summary>
	public void ShowPopupConnecting() {
        Hud.Instance.pop_conn.SetActive(false);
		popup_status.ShowStatusWOCloseBtn(TextManager.Instance.GetLoc("@connecting..."));
	}

	/// <summary>
	/// On success the share button is hidden, the share image is turned off and the Hud's shared
	/// popup is shown.
	/// </summary>
	private void ImageSharedSuccess()
	{
		is_sharing = false;
		FacebookManager.Instance.param = string.Empty;
        Hud.Instance.pop_conn.SetActive(false);
		popup_status.SendMessage ("Close");
        Hud.Instance.pop_facebookshared.SetActive(true);
		btn_share.SetActive(false);
		if (null != image_for_share) {
			image_for_share.SetActive (false);
		}
    }

	private void ImageSharedError(string text)
	{
		is_sharing = false;
		FacebookManager.Instance.param = string.Empty;
        Hud.Instance.pop_conn.SetActive(false);
		popup_status.SendMessage ("Close");

		if (null != image_for_share) {
			image_for_share.SetActive (false);
		}

		// An empty error text falls back to the generic localized share error.
		if (string.IsNullOrEmpty (text)) {
			popup_status.ShowStatus (TextManager.Instance.GetLoc("@fb_share_error"));
		} else {
			popup_status.ShowStatus (text);
		}
	}
}
