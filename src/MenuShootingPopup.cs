/*
 * End popup after the shooting round. Start fills the texts for a win or a loss and hides the
 * HeroRanked object while the popup is open. On a loss, Continue unlocks the next district for
 * gems at a discounted price, unless it is already open, and opens the gem prompt when gems are
 * short. Close shows HeroRanked again and hides the popup.
 */
using UnityEngine;

public class MenuShootingPopup : MonoBehaviour
{
	public ShootingEndPopupType shootingEndPopupType = ShootingEndPopupType.WON;
	public TextMesh top_text;
	public TextMesh middle_text;
	public TextMesh continue_price;
	public TextMesh continue_text;
	public GameObject price_gem;
	public MenuPopupBuy popup_gems;
	public MenuShop ms;
	int new_price;
	int next_district;
	GameObject playerRankedInitializer;
	bool isDistrictOpened;

	void Start()
	{
		if (shootingEndPopupType == ShootingEndPopupType.LOST) {
			// A loss popup takes its gem prompt and shop from the HUD.
			popup_gems = Hud.Instance.pop_buygem.GetComponent<MenuPopupBuy>();
			ms = Hud.Instance.shop;
		}
		playerRankedInitializer = GameObject.Find ("HeroRanked");
		if (null != playerRankedInitializer) {
			playerRankedInitializer.SetActive (false);
		}
		top_text.text = TextManager.Instance.GetLoc ("@district_" + Player.Instance.CurrentLvl);
		next_district = Player.Instance.CurrentLvl + 1;
		string nextDistrictSt = string.Empty;
		// Districts run from 1 to 5. After 5 the next district is 1, and its name text stays
		// empty.
		if (next_district > 5) {
			next_district = 1;
		} else {
			nextDistrictSt = TextManager.Instance.GetLoc ("@district_" + next_district);
		}

		if (shootingEndPopupType == ShootingEndPopupType.WON) {
			middle_text.text = string.Format (TextManager.Instance.GetLoc ("@shooting_won_mid_text"), top_text.text, nextDistrictSt);
		} else {
			// District 1 always counts as open; any other district is open when
			// "district_opened_<n>" is 1.
			isDistrictOpened = next_district == 1 || PlayerPrefs.GetInt ("district_opened_" + next_district ) == 1 ? true : false;
			if(!isDistrictOpened)
			{
				// The price is the current district's entry in Constants.district_prices, indexed
				// by CurrentLvl, less Constants.DISTRICT_DISCOUNT.
				new_price = Constants.district_prices [Player.Instance.CurrentLvl] - Constants.DISTRICT_DISCOUNT;
				middle_text.text = string.Format (TextManager.Instance.GetLoc ("@shooting_lost_mid_text"), new_price, nextDistrictSt);
				continue_price.text = new_price.ToString ();
			} else {
				middle_text.text = TextManager.Instance.GetLoc("@lost_text_next_district_opened");
				continue_price.gameObject.SetActive(false);
				price_gem.gameObject.SetActive(false);
				// With the price hidden, the continue text is centered in the button.
				continue_text.characterSize = 0.07f;
				continue_text.anchor = TextAnchor.MiddleCenter;
				continue_text.transform.localPosition = new Vector3(0f, 0f, -0.01f);
			}
		}
		TextManager.Instance.Localize (transform);
	}

	void Close()
	{
		if (null != playerRankedInitializer) {
			playerRankedInitializer.SetActive (true);
		}
		gameObject.SetActive (false);
	}

	void Continue()
	{
		if(!isDistrictOpened)
		{
			if (ShopManager.ModGems (-new_price)) {
				PlayerPrefsM.setInt ("district_opened_" + next_district, 1);
				Close ();
			} else {
				popup_gems.main = gameObject;
				// The shop's main is set to this popup, so leaving the prompt or the shop returns
				// here.
				ms.main = popup_gems.main;
				popup_gems.gameObject.SetActive (true);
			}
			// The discount key is removed after every attempt, whether or not the purchase
			// succeeded.
			PlayerPrefs.DeleteKey ("district_discount");
			PlayerPrefs.Save ();
		}
		else
		{
			Close();
		}
	}
		
	public enum ShootingEndPopupType
	{
		WON,
		LOST
	}
}
