/*
 * Runs a scratch-card game of five pizzas over hidden prizes. setupPresents places three distinct
 * prizes in random slots and, about one time in ten, a gem in one empty slot. OpenPizza uncovers
 * one pizza per turn, and TryAgain spends 100 coins for another turn. Back applies the queued
 * boosters to the player and then destroys the panel. The methods share openedPizzas, canOpenPizza
 * and prizesArr to track progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuPizzaScratchers : MonoBehaviour
{
	public MenuShop shop;
	public MenuPopupBuy popup_buy_coins;
	public MenuButton[] pizzasButtons;
	public SpriteRenderer[] presents;
	public SpriteRenderer[] pizzas;
	public Sprite[] prizes;
	public Sprite gemSprite;
	public TextMesh wonText;
	public TextMesh wonTextS;
	public TextMesh prizeText;
	public TextMesh prizeTextS;
	public GameObject tryAgainButton;
	public TextMesh scratchText;
	public TextMesh scratchTextS;
	/// <summary>
	/// Becomes false after a pizza is opened and stays so until TryAgain is paid for.
	/// </summary>
	bool canOpenPizza = true;
	/// <summary>
	/// Comma-separated one-based numbers of the opened pizzas, for example "2,5,".
	/// </summary>
	string openedPizzas = string.Empty;
	/// <summary>
	/// Booster names to apply in Back; empty entries are skipped.
	/// </summary>
	string[] boostersToApply = new string[3];
	bool gemSetted = false;
	/// <summary>
	/// Prize sprite name per slot, indexed like presents and pizzas; null means the slot has no
	/// prize.
	/// </summary>
	string[] prizesArr;

	void Start ()
	{
		setupPresents ();
		checkButtons ();
	}

	public void OpenPizza(string num)
	{
		// num is the one-based pizza number sent by the button. A pizza already opened, or a turn
		// already used, is ignored.
		if (!canOpenPizza || openedPizzas.Contains (num))
			return;
		MissionManager.Instance.AddPizzaScratch ();
		canOpenPizza = false;
		openedPizzas = openedPizzas + num + ",";
		int index = int.Parse (num) - 1;
		pizzas [index].gameObject.SetActive (false);
		showPrize (index);
		checkButtons ();
	}

	public void TryAgain()
	{
		// A false result means too few coins, so the buy-coins popup opens with this panel set as
		// the one to return to.
		if (ShopManager.ModCoins (-100)) {
			canOpenPizza = true;
			checkButtons ();
			if (null != UnityAnalyticsIntegration.Instance) {
				UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("pizza_scratch", 1);
			}
		} else {
			shop.main = gameObject;
			popup_buy_coins.main = gameObject;
			popup_buy_coins.gameObject.SetActive (true);
		}
		// The win texts are hidden whether or not the purchase went through.
		wonText.gameObject.SetActive (false);
		wonTextS.gameObject.SetActive (false);
		prizeText.gameObject.SetActive (false);
		prizeTextS.gameObject.SetActive (false);
	}

	public void Back()
	{
		// Boosters are applied only after menumode is cleared and the current challenge is set up.
		Player.Instance.menumode = false;
		ChallengeManager.Instance.SetupCurrentChallenge ();
		for (int i = 0; i < boostersToApply.Length; i++) {
			if (!string.IsNullOrEmpty (boostersToApply [i])) {
				ApplyBooster (boostersToApply [i]);
			}
		}
		shop.main = null;
		popup_buy_coins.main = null;
		popup_buy_coins.gameObject.SetActive (false);
		Destroy (gameObject);
	}

	void checkButtons()
	{
		scratchText.gameObject.SetActive (canOpenPizza);
		scratchTextS.gameObject.SetActive (canOpenPizza);
		// Five opened pizzas make "1,2,3,4,5," of length 10. After the last pizza, the try-again
		// button is therefore left as it was.
		if (openedPizzas.Length < 10) {
			tryAgainButton.SetActive (!canOpenPizza);
		}

		if (canOpenPizza) {
			for (int i = 0; i < pizzasButtons.Length; i++) {
				// Only unopened pizzas are re-enabled; opened ones stay disabled.
				if (!openedPizzas.Contains ((i + 1).ToString ())) {
					pizzasButtons [i].disabled = false;
				}
			}
		} else {
			for (int i = 0; i < pizzasButtons.Length; i++) {
				pizzasButtons [i].disabled = true;
				pizzasButtons [i].ReturnNormalScale ();
			}
		}
	}

	void setupPresents()
	{
		prizesArr = new string[5];
		List<int> usedPlaces = new List<int> ();
		List<int> usedPrizes = new List<int> ();
		// Three distinct slots out of five and three distinct prizes are drawn by retrying until
		// an unused one comes up. This needs at least three prize sprites.
		for (int i = 0; i < 3; i++) {
			int rand = Random.Range (0, 5);
			while (usedPlaces.Contains (rand)) {
				rand = Random.Range (0, 5);
			}
			int rand2 = Random.Range (0, prizes.Length);
			while (usedPrizes.Contains (rand2)) {
				rand2 = Random.Range (0, prizes.Length);
			}
			Sprite sprite = prizes [rand2];
			prizesArr [rand] = sprite.name;
			presents [rand].sprite = sprite;
			usedPlaces.Add (rand);
			usedPrizes.Add (rand2);
		}
		float chance = Random.Range (0f, 1f);
		int direction = Random.Range (0, 2);
		// With a roll of 0.1 or less, the gem goes into the first empty slot, scanned from the
		// start or from the end as direction picks.
		if (chance <= 0.1f)
		{
			if (direction == 0)
			{
				for (int i = 0; i < presents.Length; i++) {
					setupGemPresent (i);
				}
			}
			else
			{
				for (int i = presents.Length - 1; i >= 0; i--) {
					setupGemPresent (i);
				}
			}
		}
	}

	void setupGemPresent(int idx)
	{
		// Only empty slots are touched: the first gets the gem, and each later empty slot has its
		// present destroyed.
		if (string.IsNullOrEmpty (prizesArr [idx])) {
			if (!gemSetted) {
				gemSetted = true;
				prizesArr [idx] = gemSprite.name;
				presents [idx].sprite = gemSprite;
			} else {
				Destroy (presents [idx].gameObject);
			}
		}
	}

	void showPrize(int pizzaNum)
	{
		// An empty slot shows no prize but still refreshes the buttons.
		string pizzaPrize = prizesArr [pizzaNum];
		if (!string.IsNullOrEmpty (pizzaPrize)) {
			wonText.gameObject.SetActive (true);
			wonTextS.gameObject.SetActive (true);
			prizeText.gameObject.SetActive (true);
			prizeTextS.gameObject.SetActive (true);
			// Up to three boosters are queued; a prize beyond three is not queued. The gem is given
			// below, at once, so it takes no booster's place.
			for (int i = 0; i < boostersToApply.Length && presents [pizzaNum].sprite != gemSprite; i++) {
				if (string.IsNullOrEmpty (boostersToApply [i])) {
					boostersToApply [i] = presents [pizzaNum].sprite.name;
					break;
				}
			}
			string spriteName = presents [pizzaNum].sprite.name;
			// The sprite name "headstart" maps to the localization key "@head_start".
			if (spriteName == "headstart") {
				spriteName = "head_start";
			}
			prizeText.text = TextManager.Instance.GetLoc ("@" + spriteName);
			prizeTextS.text = prizeText.text;
			// The gem prize is detected by its localized text and adds one gem at once.
			if ("GEM".Equals (prizeText.text)) {
				ShopManager.ModGems (1);
			}
		}
		checkButtons ();
	}

	/// <summary>
	/// Maps a queued sprite name to its effect on the player; any other name does nothing.
	/// </summary>
	void ApplyBooster(string booster)
	{
		if (booster == "headstart") {
			Player.Instance.Pickup (Collectible.Collectables.POWERUP_GLIDE, 0f);
			// headstart starts a glide with the fly timer set to 8 seconds.
			Player.Instance.timer_fly = 8f;
		} 
		else if (booster == "magnet") 
		{
			Player.Instance.Pickup (Collectible.Collectables.POWERUP_MAGNET, 0f);
		} 
		else if (booster == "shield") 
		{
			Player.Instance.Pickup (Collectible.Collectables.POWERUP_SHIELD, 0f);
		} 
		else if (booster == "super_shield") 
		{
			Player.Instance.Pickup (Collectible.Collectables.POWERUP_SUPERSHIELD, 0f);
		}
		else if (booster == "second_chance") 
		{
			Player.Instance.haveSecondChance = true;
		} 
		else if (booster == "lucky_charm") 
		{
			ShopManager.ModLucky (1);
		}
	}
}
