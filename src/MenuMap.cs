/*
 * Shows the district map, where districts 2 to 5 can be unlocked with gems and then played. It
 * works both from the main menu and in game; Player.Instance tells the two apart. Button state is
 * rebuilt from the "district_opened_N" prefs on each enable, and only the first locked district
 * can be bought. Playing saves the level name and then either loads the loading scene or hands off
 * to the main menu's Play.
 */
using UnityEngine;
using System.Collections;

public class MenuMap : MonoBehaviour {
	
	public GameObject menu_main;
	public MenuPopupBuy popup_gem;
	public MenuShop ms;
	//1st = ch2, 2nd - ch3, etc.
	public GameObject[] buttonsBuy;
	public GameObject[] padlocks;
	public GameObject[] buttons_gems;
	public TextMesh[] buttonsBuyPrices;
	public GameObject[] buttonsPlay;
	bool hideNext = false;

	void OnEnable(){
		if (Player.Instance) {
			ms = Hud.Instance.shop;
			popup_gem = Hud.Instance.pop_buygem.GetComponent<MenuPopupBuy>();
		}

		hideNext = false;
		// Districts 2 to 5 map to array slots i−2. If districts 2 and 3 are open, 4 gets the
		// priced buy button and 5 a padlock and a disabled button.
		for(int i = 2; i <= 5; i++){
			bool isopened = (PlayerPrefs.GetInt("district_opened_" + i)) == 1 ? true : false;
			
			if(isopened){
				buttonsPlay[i-2].SetActive(true);
				buttonsBuy[i-2].SetActive(false);
				padlocks[i-2].SetActive(false);
			}
			else if(hideNext){
				buttonsPlay[i-2].SetActive(false);
				buttonsBuy[i-2].SetActive(true);
				buttonsBuy[i-2].GetComponent<MenuButton>().disabled = true;
				buttons_gems[i-2].SetActive(false);
				buttonsBuyPrices[i-2].gameObject.SetActive(false);
				padlocks[i-2].SetActive(true);
			}else{
				hideNext = true;
				buttonsPlay[i-2].SetActive(false);
				buttonsBuy[i-2].SetActive(true);
				buttonsBuy[i-2].GetComponent<MenuButton>().disabled = false;
				buttons_gems[i-2].SetActive(true);
				padlocks[i-2].SetActive(false);
				
				buttonsBuyPrices[i-2].gameObject.SetActive(true);
				// The price index is i−1, so district 4 shows district_prices[3].
				buttonsBuyPrices[i-2].text = Constants.district_prices[i-1].ToString();
			}
		}
	}
	
	void Back(){
		if (Player.Instance != null) {
			if(AdmobGameManager.Instance != null && Util.IsInternetConnection()) {
				AdmobGameManager.Instance.showOnLoad = true;
			}
			
			// In game, the camera is set to clear to black with an almost zero depth range before
			// scene index 1 loads.
			Camera cam = transform.parent.GetComponent<Camera>();
			cam.clearFlags = CameraClearFlags.Color;
			cam.backgroundColor = Color.black;
			cam.farClipPlane = cam.nearClipPlane + 0.1f;
			Application.LoadLevel(1);
		}
		
		
		if (menu_main) {
			menu_main.SetActive (true);
		}
		this.gameObject.SetActive (false);
	}

	void PlayDistrict(string districtStr){
		int districtNo = int.Parse (districtStr);
		bool isopened = (PlayerPrefs.GetInt("district_opened_" + districtNo)) == 1 ? true : false;
		
		if (!isopened) {
			// District 3 costs district_prices[2] gems; if ModGems fails, the gem popup and the
			// shop are pointed back at this map.
			int cost = Constants.district_prices[districtNo-1];
			if(ShopManager.ModGems(-cost)){
				PlayerPrefsM.setInt ("district_opened_" + districtNo, 1);
				isopened = true;
			}
			else{
				popup_gem.main = this.gameObject;
				popup_gem.gameObject.SetActive(true);
				ms.main = this.gameObject;
			}
		}
		
		if (isopened) {
			
			PlayerPrefs.SetString("next_level_str", "game_garfield_district_" + (districtNo));
			PlayerPrefs.Save();
			
			//For case of map in game
			if (Player.Instance) {
				GoToNextChapter ();
			}
			else{ //For case of map in menu
				menu_main.SetActive (true);
				// The main menu's Play spends a heart and loads the level saved in next_level_str.
				menu_main.SendMessage("Play");
			}
			this.gameObject.SetActive (false);
		}
	}
	
	void GoToNextChapter() {
		PlayerPrefs.SetString("loadingtip", MissionManager.Instance.GetTip());
		PlayerPrefs.Save ();
		StartCoroutine (LoadNextChapter ());
	}
	
	IEnumerator LoadNextChapter(){
		yield return Application.LoadLevelAsync("loading");
	}

	void OnDestroy() {
		// Any district discount ends when the map is destroyed.
		PlayerPrefs.SetInt ("district_discount", 0);
		PlayerPrefs.Save ();

	}

}
