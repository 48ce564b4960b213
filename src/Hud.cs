using UnityEngine;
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

	bool paused;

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
	}

	public void Continue ()
	{
		paused = false;
		Time.timeScale = 1;
	}

	public void CreateShootingWonPopup ()
	{
	}

	public void CreateShootingLostPopup ()
	{
	}

	public void CreateGameResultWindow ()
	{
	}

	public void CreateGivesGemsPopup (int gems)
	{
	}

	// id: index of the mission in MissionManager.
	public void MissionFinished (int id)
	{
	}

	public void ShowDishesCollected ()
	{
	}

	public void ShowMessageAtTop (string text)
	{
	}

	public void ShowStartMenu ()
	{
	}

	public void ShowMinusGem ()
	{
	}
}
