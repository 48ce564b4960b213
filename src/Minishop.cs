/*
 * In-run quick shop that buys a power-up for coins. It closes itself after five seconds, after a
 * purchase or a failed purchase, or when the game mode changes while it is open.
 */
using UnityEngine;

public class Minishop : MonoBehaviour
{
	public GameObject prefab_pup;
	public MenuPopupBuy popup_buy_coins;
	float timer = 5.0f;
	bool prev_gmode;

	void OnEnable ()
	{
		prev_gmode = Player.Instance.shooting_mode;
	}

	void Awake ()
	{
		timer = 5.0f;
	}

	void Buy (string priceStr)
	{
		if (Player.Instance.isDead) {
			return;
		}

		int price = int.Parse (priceStr);
		// The parsed price is spent only if ModCoins returns true. The power-up is then spawned at
		// the player's position and tracked under its name without the PUP_ prefix.
		if (ShopManager.ModCoins (-price)) {
			if (prefab_pup != null) {
				GameObject obj = (GameObject)Instantiate (prefab_pup, Player.Instance.transform.position, Quaternion.identity);
				string obj_name = prefab_pup.name;

				if (null != UnityAnalyticsIntegration.Instance) {
					if (obj_name.StartsWith ("PUP_")) {
						UnityAnalyticsIntegration.Instance.TrackPowerUpBuy (obj_name.Replace ("PUP_", string.Empty));
					}
				}
			} else {
				Debug.LogError ("Buy stuff error: " + name + " please attach an item!");
			}

			timer = 5.0f;
			gameObject.SetActive (false);
		} else {
			// Without enough coins the game is paused and the coin purchase popup opens with no
			// screen to return to.
			Time.timeScale = 0.0f;

			popup_buy_coins.main = null;
			popup_buy_coins.gameObject.SetActive(true);

			gameObject.SetActive (false);
			timer = 5.0f;
		}
	}

	void Update ()
	{
		if (prev_gmode != Player.Instance.shooting_mode) {
			timer = 0.00001f; // close minishop also in shooting
		}

		if (timer > 0) {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				timer = 5.0f;
				gameObject.SetActive (false);
			}
		}
	}
}
