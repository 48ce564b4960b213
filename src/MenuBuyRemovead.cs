using UnityEngine;

/// <summary>
/// Remove-ads offer that the main menu opens after an ad.
/// </summary>
public class MenuBuyRemovead : MonoBehaviour
{
	[HideInInspector]
	public GameObject mainmenu;

	void Buy ()
	{
		GooglePaymentManager.Purchase (GooglePaymentManager.REMOVE_ADS);
	}

	void Back ()
	{
		gameObject.SetActive (false);
		mainmenu.SetActive (true);
	}
}
