using UnityEngine;
using System;

/// <summary>
/// Daily reward, instantiated by the main menu: gives the day's coins once per world-time day
/// through the reward screen, or says that today's is taken; then removes itself.
/// </summary>
public class MenuDailyBonus : MonoBehaviour
{
	[HideInInspector]
	public GameObject main;
	[HideInInspector]
	public PopupStatus popupStatus;
	[HideInInspector]
	public MenuReward reward;

	const string DAY_KEY = "daily_bonus_day";

	// Start, not Awake: the menu sets the fields right after instantiating.
	void Start ()
	{
		// The menu has checked that the world time is known.
		int today = (int)(UnbiasedTime.Instance.Now ().Date.Ticks / TimeSpan.TicksPerDay);
		if (PlayerPrefs.GetInt (DAY_KEY, 0) != today) {
			PlayerPrefs.SetInt (DAY_KEY, today);
			PlayerPrefs.Save ();
			// The reward screen credits the coins on Collect and shows the menu again.
			reward.gameObject.SetActive (true);
			reward.Show (MenuReward.TYPE.GOLD, Constants.DAILY_BONUS_COINS, main);
		} else {
			main.SetActive (true);
			popupStatus.ShowStatus (TextManager.Instance.GetLoc ("@daily_bonus_taken"));
		}
		Destroy (gameObject);
	}
}
