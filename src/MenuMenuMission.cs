/*
 * Registers itself as the static Instance, points the shop back here, and opens the gold popup on
 * request.
 */
using UnityEngine;

public class MenuMenuMission : MonoBehaviour {

	public MenuPopupBuy popup_gold;
	public MenuShop shop;
	
	public static MenuMenuMission Instance;

	void Start() {

		Instance = this;
	}
	
	void OnEnable(){
		// set main for shop
		shop.main = this.gameObject;
	}

	public void NeedGold(){
		popup_gold.gameObject.SetActive (true);
		popup_gold.main = this.gameObject;
	}

}
