/*
 * Runs a shop panel with three tabs: one for real-money gem packs, and two that trade gems for
 * coins or for hearts. Awake captures each price label's scene text before OnEnable replaces the
 * labels with store prices, and those captured texts go to the store as fallbacks. BuyItem checks
 * which tab is active to decide whether a numbered item goes to GooglePaymentManager or spends
 * gems through PlayerPrefsM, and the Show methods keep one tab active at a time. Back returns to
 * the panel stored in main, which other menus set and clear, and FreeGems hands this shop to the
 * ad component before asking it for a video.
 */
using UnityEngine;

public class MenuShop : MonoBehaviour
{
	/// <summary>
	/// Panel to reopen on Back. Other menus assign themselves here and clear it again; when it is
	/// null during a run, the shop shows lets_run instead.
	/// </summary>
	public GameObject main;
	public GameObject shop_gems;
	public GameObject shop_coins;
	public GameObject shop_hearts;
	public GameObject popup_nogem;
	public GameObject RemoveAdBtn;

	public GameObject free_gems_Btn;
	
	/// <summary>
	/// Price labels in item order, where index i shows gem pack i+1. The last label is left out of
	/// the store price update.
	/// </summary>
	public TextMesh[] prices;
	[HideInInspector]
	public string[] defprices;
	public GameObject lets_run;
	public PopupStatus popup_status;
	
	private void Awake ()
	{
		// Awake runs before the first OnEnable, so these are the texts set in the scene, not store
		// prices written later.
		defprices = new string[prices.Length];
		for(int i = 0; i < prices.Length; i++) {
			defprices[i] = prices[i].text;
		}
		
		// The coins tab is the one open by default.
		ShowCoins();
	}
	
	
	void OnEnable()
	{
		#pragma warning disable 0219
		
		// Hidden first, so the button only appears when the ad component exists and reports that
		// it can show ads.
		free_gems_Btn.SetActive(false);
		
		if(AdvertisementUnity.Instance != null) {
			if(AdvertisementUnity.Instance.CanShowAds()) {
				free_gems_Btn.SetActive(true);
				// Gives the ad component a reference back to this shop.
				AdvertisementUnity.Instance.menuShop = this;
			}
		}
		
		
		// Stops one short of prices.Length, so the last label keeps its scene text.
		for (int i = 0; i < prices.Length-1; i++)
		{
			if(defprices.Length > 0)
			{
				// Product ids are built by string concatenation: i = 0 asks for ANDROID_GEMPACK
				// followed by "1", which matches the type "1" that BuyItem sends to Purchase. The
				// captured scene text goes in as the second argument.
				prices[i].text = GooglePaymentManager.Instance.GetItemPrice(GooglePaymentManager.ANDROID_GEMPACK+(i+1), defprices[i]);
				
				// The size is reset before scaling, so repeated enables start from the same base
				// instead of shrinking it further.
				prices[i].characterSize = 0.048f;
				int cnt_prices = prices[i].text.Length;
				// Labels longer than nine characters shrink in proportion: a 12-character price
				// gives 9 / 12 = 0.75, so 0.048 becomes 0.036. Up to nine characters the factor is
				// clamped to 1. An empty text divides by zero, which gives infinity in float, and
				// the clamp also turns that into 1.
				float mod_price = 9f / cnt_prices;
				if(mod_price > 1f) mod_price = 1;
				prices[i].characterSize *= mod_price;
			}
		}
	}
	
	/// <summary>
	/// Handles item numbers "1" to "5" for whichever tab is active. The Show methods leave one tab
	/// active, so normally only one branch below runs.
	/// </summary>
	void BuyItem(string type)
	{
		#pragma warning disable 0219
		PlayerPrefsM.Sync();
		
		if(shop_gems.activeInHierarchy)
		{
			// Gem packs are bought through the store, and no balance check happens here.
			GooglePaymentManager.Purchase(GooglePaymentManager.ANDROID_GEMPACK+type);
		}
		
		if(shop_coins.activeInHierarchy)
		{	
			// Coin packs, as gems spent to coins gained: 1 is 5 to 2500, 2 is 9 to 5000, 3 is 24
			// to 15000, 4 is 70 to 50000, 5 is 120 to 100000. The checks use >=, so a balance
			// equal to the cost is enough and leaves zero. A short balance opens the no-gems popup
			// and changes nothing.
			if(type == "1")
			{
                if (PlayerPrefsM.gems >= 5)
                {
					// Both values are read from PlayerPrefsM before writing, so gems and coins
					// each change by exactly the pack's amount.
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 5);
					PlayerPrefsM.setInt("coins", PlayerPrefsM.coins + 2500);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@coins_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("coins", 2500);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "2")
			{
                if (PlayerPrefsM.gems >= 9)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 9);
					PlayerPrefsM.setInt("coins", PlayerPrefsM.coins + 5000);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@coins_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("coins", 5000);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "3")
			{
                if (PlayerPrefsM.gems >= 24)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 24);
					PlayerPrefsM.setInt("coins", PlayerPrefsM.coins + 15000);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@coins_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("coins", 15000);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "4")
			{
                if (PlayerPrefsM.gems >= 70)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 70);
					PlayerPrefsM.setInt("coins", PlayerPrefsM.coins + 50000);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@coins_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("coins", 50000);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			
			if(type == "5")
			{
                if (PlayerPrefsM.gems >= 120)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 120);
					PlayerPrefsM.setInt("coins", PlayerPrefsM.coins + 100000);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@coins_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("coins", 100000);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
		}
		
		if(shop_hearts.activeInHierarchy)
		{
			// Heart packs, as gems spent to hearts gained: 1 is 6 to 3, 2 is 9 to 5, 3 is 16 to
			// 10, 4 is 35 to 25, 5 is 60 to 50. They use the same >= check and no-gems popup as
			// the coin packs.
			if(type == "1")
			{
                if (PlayerPrefsM.gems >= 6)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 6);
					PlayerPrefsM.setInt("hearts", PlayerPrefsM.hearts + 3);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@hearts_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("hearts", 3);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "2")
			{
                if (PlayerPrefsM.gems >= 9)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 9);
					PlayerPrefsM.setInt("hearts", PlayerPrefsM.hearts + 5);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@hearts_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("hearts", 5);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "3")
			{
                if (PlayerPrefsM.gems >= 16)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 16);
					PlayerPrefsM.setInt("hearts", PlayerPrefsM.hearts + 10);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@hearts_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("hearts", 10);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			if(type == "4")
			{
                if (PlayerPrefsM.gems >= 35)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 35);
					PlayerPrefsM.setInt("hearts", PlayerPrefsM.hearts + 25);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@hearts_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("hearts", 25);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
			
			
			if(type == "5")
			{
                if (PlayerPrefsM.gems >= 60)
                {
					PlayerPrefsM.setInt("gems", PlayerPrefsM.gems - 60);
					PlayerPrefsM.setInt("hearts", PlayerPrefsM.hearts + 50);
					popup_status.ShowStatus(TextManager.Instance.GetLoc("@hearts_successfully_bought"));
					
					if (null != UnityAnalyticsIntegration.Instance)
					{
						UnityAnalyticsIntegration.Instance.TrackPurchase("hearts", 50);
					}
                }
                else
                {
					popup_nogem.SetActive(true);
                }
			}
		}
	}
	
	/// <summary>
	/// Returns to main if one was set. With no main but a running Player, lets_run is shown
	/// instead, and either way the shop then hides itself.
	/// </summary>
	void Back ()
	{
		if (null != main)
		{
			main.SetActive(true);
		}
		
		if (Player.Instance != null && null == main)
		{
			lets_run.SetActive(true);
		}
		
		gameObject.SetActive(false);
	}
	
	public void ShowGems ()
	{
		shop_gems.SetActive(true);
		shop_coins.SetActive(false);
		shop_hearts.SetActive(false);
	}
	
	public void ShowCoins ()
	{
		shop_gems.SetActive(false);
		shop_coins.SetActive(true);
		shop_hearts.SetActive(false);
	}
	
	public void ShowHearts ()
	{
		shop_gems.SetActive(false);
		shop_coins.SetActive(false);
		shop_hearts.SetActive(true);
	}
	
	void FreeGems()
	{
		// Sets the ad component's shop reference again right before sending ShowVideoAdsGems, so
		// the reference points here at the moment of the request.
		if(AdvertisementUnity.Instance != null) {
			if(AdvertisementUnity.Instance.CanShowAds()) {
				AdvertisementUnity.Instance.menuShop = this;
				AdvertisementUnity.Instance.SendMessage("ShowVideoAdsGems");
			}
		}
	}
	
	/// <summary>
	/// Adds two gems through ShopManager. Outside a run (no Player instance) the time scale is set
	/// back to normal speed; during a run it is left as it is.
	/// </summary>
	void GiveFreeGems()
	{
		ShopManager.ModGems(2);
		if (Player.Instance == null)
		{
			Time.timeScale = 1;
		}
	}
}
