using UnityEngine;
using System;

/// <summary>
/// Daily reward, instantiated by the main menu: gives the day's coins once per world-time day
/// through the reward screen, or says why not; then removes itself.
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
		DateTime now = UnbiasedTime.Instance.Now ();
		int today = (int)(now.Date.Ticks / TimeSpan.TicksPerDay);
		string refusal = null;
		// The menu checks the world time before; without it a day cannot be judged.
		if (now == DateTime.MinValue) {
			refusal = "@time_is_syncing_with_server";
		} else if (PlayerPrefs.GetInt (DAY_KEY, 0) == today) {
			refusal = "@daily_bonus_taken";
		}

		if (refusal == null) {
			PlayerPrefs.SetInt (DAY_KEY, today);
			PlayerPrefs.Save ();
			// The reward screen credits the coins on Collect and shows the menu again.
			reward.gameObject.SetActive (true);
			reward.Show (MenuReward.TYPE.GOLD, Constants.DAILY_BONUS_COINS, main);
		} else {
			main.SetActive (true);
			popupStatus.ShowStatus (TextManager.Instance.GetLoc (refusal));
		}
		Destroy (gameObject);
	}
}
