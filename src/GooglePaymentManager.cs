using UnityEngine;
using Billing;

/// <summary>
/// Android in-app purchases: gem packs (ANDROID_GEMPACK + pack number) and the remove-ads
/// product. The store's prices are shown in the shop; a paid answer credits the product.
/// </summary>
public class GooglePaymentManager : MonoBehaviour
{
	public const string ANDROID_GEMPACK = "gem_pack_";
	public const string REMOVE_ADS = "remove_ads";

	public static GooglePaymentManager Instance;

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	// The store's price text, or defaultPrice when the store has none.
	public string GetItemPrice (string sku, string defaultPrice)
	{
		return BillingStore.GetPrice (sku) ?? defaultPrice;
	}

	public static void Purchase (string sku)
	{
		BillingStore.Purchase (sku, OnPurchased);
	}

	static void OnPurchased (string sku, bool paid)
	{
		if (!paid)
			return;
		if (sku == REMOVE_ADS)
			PlayerPrefsM.setInt ("removead", 1);
		else
			ShopManager.ModGems (Constants.gem_packs [int.Parse (sku.Substring (ANDROID_GEMPACK.Length)) - 1]);
	}
}
