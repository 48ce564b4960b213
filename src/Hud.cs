using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// In-game HUD: controls, counters, minishop and result popups.
/// </summary>
public class Hud : MonoBehaviour
{
	public static Hud Instance;

	public MenuShop shop;
	public GameObject pop_buygem;
	public MenuReward menu_reward;
	public GameObject menu_map_pref;
	public GameObject menu_diploma_pref;
	public GameObject pop_facebookshared;
	public GameObject pop_conn;
	public GameObject btn_pause;
	public GameObject distance_to_finish_go;
	public GameObject buy_shoots_icon;
	public GameObject tutor_pops;
	public TextMesh shoots;
	public MenuPopupBuy popup_gold;

	// Counters, the run-start panel and the screens it opens, the pause menu, the gives-gems popup
	public TextMesh txt_score;
	public TextMesh txt_distance;
	public TextMesh txt_to_finish;
	public GameObject lets_run;
	public GameObject luckywheel;
	public GameObject starring_you;
	public GameObject pizza_scratchers_pref;
	public GameObject pause_menu;
	public GameObject gives_gems_popup;
	public TextMesh gives_gems_text;

	// Notices, each shown for notice_time seconds
	public TextMesh message_top;
	public TextMesh mission_finished;
	public TextMesh bonus_group;
	public GameObject dishes_collected;
	public GameObject minus_gem;
	public GameObject bonus_great;
	public GameObject bonus_super;
	public GameObject bonus_perfect;
	public GameObject speed_up;
	public float notice_time = 2;

	public GameButton gamebutton_Jet_left;
	public GameButton gamebutton_Jet_right;
	public GameButton gamebutton_Shoot_Booster_left;
	public GameButton gamebutton_Shoot_Booster_right;
	public GameButton gamebutton_Up;
	public GameButton gamebutton_Down;

	public GameObject minishop_weapon2;
	public GameObject minishop_weapon3;
	public GameObject minishop_giant;
	public GameObject minishop_magnet;
	public GameObject minishop_headstart;
	public GameObject minishop_shield;
	// Minishops to show next, and the names of those already offered this run.
	public List<GameObject> next_minishops = new List<GameObject> ();
	public List<string> was_minishops = new List<string> ();
	// The continue menu offered when the player dies, and the result window that ends a run.
	public MenuKey menu_key;
	public GameObject game_result_pref;
	// The popups (MenuShootingPopup) the result window adds after the finale, won or lost.
	public GameObject shooting_won_pref;
	public GameObject shooting_lost_pref;

	bool paused;
	bool continue_offered;
	GameObject minishop_open;

	void Awake ()
	{
		Instance = this;
	}

	public bool isPause ()
	{
		return paused;
	}

	public void Pause ()
	{
		paused = true;
		Time.timeScale = 0;
		pause_menu.SetActive (true);
	}

	public void Continue ()
	{
		paused = false;
		Time.timeScale = 1;
	}

	public void CreateShootingWonPopup ()
	{
		CreatePopup (shooting_won_pref);
	}

	public void CreateShootingLostPopup ()
	{
		CreatePopup (shooting_lost_pref);
	}

	void CreatePopup (GameObject pref)
	{
		GameObject popup = Instantiate (pref);
		popup.transform.parent = transform;
		popup.transform.localPosition = pref.transform.localPosition;
		popup.name = pref.name;
	}

	void Update ()
	{
		UpdateDeadPlayer ();
		UpdateRun ();
	}

	void UpdateRun ()
	{
		Player pl = Player.Instance;
		txt_score.text = TextManager.Instance.FormatNum (pl.score);
		txt_distance.text = TextManager.Instance.FormatNum ((int)pl.distance);
		int to_finish = (int)(Game.Instance.length - pl.distance);
		txt_to_finish.text = TextManager.Instance.FormatNum (to_finish > 0 ? to_finish : 0);

		if (pl.bonus_GREAT) {
			pl.bonus_GREAT = false;
			Notice (bonus_great);
		}
		if (pl.bonus_SUPER) {
			pl.bonus_SUPER = false;
			Notice (bonus_super);
		}
		if (pl.bonus_PERFECT) {
			pl.bonus_PERFECT = false;
			Notice (bonus_perfect);
		}
		if (pl.effect_speedup) {
			pl.effect_speedup = false;
			Notice (speed_up);
		}
		if (pl.bonus_group > 0) {
			bonus_group.text = "+" + pl.bonus_group;
			pl.bonus_group = 0;
			Notice (bonus_group.gameObject);
		}

		// One minishop at a time, while the player is alive and running.
		if (next_minishops.Count > 0 && (minishop_open == null || !minishop_open.activeSelf)
			&& !pl.isDead && !pl.menumode && pl.game_running && Time.timeScale > 0) {
			minishop_open = next_minishops [0];
			next_minishops.RemoveAt (0);
			minishop_open.SetActive (true);
		}
	}

	void Notice (GameObject notice)
	{
		notice.SetActive (true);
		StartCoroutine (HideNotice (notice));
	}

	IEnumerator HideNotice (GameObject notice)
	{
		yield return new WaitForSeconds (notice_time);
		notice.SetActive (false);
	}

	// Once the death has played out (its timer in the last second), the continue menu is offered
	// once per death when a continue can be had, else the run ends.
	void UpdateDeadPlayer ()
	{
		Player pl = Player.Instance;
		if (!pl.isDead) {
			continue_offered = false;
			return;
		}
		// In the shooting stage a played-out death with lives left brings the player back
		// (Player revives him in menu mode).
		if (pl.shooting_mode && pl.lives > 0 && pl.timer_dead <= 0) {
			pl.menumode = true;
		}
		if (pl.shooting_mode || pl.isGameEnded || continue_offered || pl.timer_dead <= 0 || pl.timer_dead >= 1)
			return;
		continue_offered = true;
		if (menu_key.CanContinue ()) {
			menu_key.gameObject.SetActive (true);
		} else {
			EndRun ();
		}
	}

	public void EndRun ()
	{
		Player.Instance.isGameEnded = true;
		Player.Instance.menumode = true;
		CreateGameResultWindow ();
	}

	public void CreateGameResultWindow ()
	{
		CreatePopup (game_result_pref);
	}

	// The game is paused before this; closing the popup resumes it.
	public void CreateGivesGemsPopup (int gems)
	{
		gives_gems_text.text = "+" + gems;
		gives_gems_popup.SetActive (true);
	}

	void CloseGivesGemsPopup ()
	{
		gives_gems_popup.SetActive (false);
		Time.timeScale = 1;
	}

	// id: index of the mission in MissionManager.
	public void MissionFinished (int id)
	{
		mission_finished.text = MissionManager.Instance.getMissionText (id);
		Notice (mission_finished.gameObject);
	}

	public void ShowDishesCollected ()
	{
		Notice (dishes_collected);
	}

	public void ShowMessageAtTop (string text)
	{
		message_top.text = text;
		Notice (message_top.gameObject);
	}

	// Holds the player until the run-start panel's "let's run".
	public void ShowStartMenu ()
	{
		Player.Instance.menumode = true;
		lets_run.SetActive (true);
	}

	// Also brought back, after a shop or buy popup opened in the run, to resume it.
	void LetsRun ()
	{
		lets_run.SetActive (false);
		Time.timeScale = 1;
		if (Player.Instance.menumode) {
			Player.Instance.menumode = false;
			ChallengeManager.Instance.SetupCurrentChallenge ();
		}
	}

	// The panel's extras open as at the run's start (held in menu mode at speed 0, so not counted as
	// stuck; time running), also after a shop opened in the run stopped the time; each one's Back
	// goes on with the run.
	void LeaveLetsRun ()
	{
		lets_run.SetActive (false);
		Player.Instance.menumode = true;
		Player.Instance.speed = 0;
		Time.timeScale = 1;
	}

	void OpenLuckyWheel ()
	{
		LeaveLetsRun ();
		luckywheel.SetActive (true);
	}

	void OpenStarringYou ()
	{
		LeaveLetsRun ();
		starring_you.SetActive (true);
	}

	void OpenPizzaScratchers ()
	{
		LeaveLetsRun ();
		GameObject pizza = Instantiate (pizza_scratchers_pref);
		pizza.transform.SetParent (transform, false);
	}

	public void ShowMinusGem ()
	{
		Notice (minus_gem);
	}
}
