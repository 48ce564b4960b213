using UnityEngine;

/// <summary>
/// Remove-ads offer shown by the main menu after an ad; closes itself once ads are removed.
/// </summary>
public class MenuBuyRemovead : MonoBehaviour
{
	[HideInInspector]
	public GameObject mainmenu;

	public void Buy ()
	{
		GooglePaymentManager.Purchase (GooglePaymentManager.REMOVE_ADS);
	}

	public void Back ()
	{
		gameObject.SetActive (false);
		if (mainmenu != null) {
			mainmenu.SetActive (true);
		}
	}

	void Update ()
	{
		if (PlayerPrefsM.removead != 0) {
			Back ();
		}
	}
}
