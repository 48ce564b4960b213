/*
 * Sells batches of ad prints paid in gems and tied to the player's Facebook account, then offers
 * to share a card about the purchase. OnEnable loads the profile picture into each user_pics
 * material. BuyItem checks the balance for one of five sizes, stores buy_type and starts BuyShows.
 * BuyShows needs a Facebook login, resolves a picture URL through the Graph API and posts the
 * player's details to the game server; only after a positive reply does it remove gems and open
 * the share dialog. Sharing runs through FacebookShare and then ImageSharedSuccess or
 * ImageSharedError, while Back and ClosePopup hand control back to main or the running game.
 */
using UnityEngine;
using System.Collections;
using System;
using Facebook.Unity;
using ANMiniJSON;
using System.Collections.Generic;

public class MenuShopADs : MonoBehaviour {
	
	public GameObject[] user_pics;
	public GameObject main;
	public MenuShop shop;
	/// <summary>
	/// Gem popup opened when the balance is short. Its main is pointed at this panel, so closing it
	/// comes back here.
	/// </summary>
	public MenuPopupBuy popup_nogem;
	public GameObject popup_conn;
	public PopupStatus popupStatus;	
	
	
	public GameObject share_prefab;
	public GameObject content_go;
	public GameObject dialog_go;
	public TextMesh dialog_text;	
	/// <summary>
	/// Share card created by ShowShareDialog and destroyed by CloseSharing.
	/// </summary>
	private GameObject share_go;	
	/// <summary>
	/// Try counter used by both LoadImagesCoroutine and BuyShows while they wait for the Facebook
	/// user id.
	/// </summary>
	private int cnt = 0;
	
	/// <summary>
	/// Item number of the purchase in progress. It is kept across a login so BuyPreviousADs can
	/// repeat it, and cleared once BuyShows handles the server reply.
	/// </summary>
	private string buy_type = string.Empty;
	/// <summary>
	/// Share text built in ShowShareDialog and passed to FacebookManager by FacebookShare.
	/// </summary>
	private string post_msg = string.Empty;
	
	void OnEnable()
	{
		// Stopping running coroutines first and zeroing cnt gives each enable a fresh round of
		// tries.
		StopAllCoroutines();
		cnt = 0;
		StartCoroutine(LoadImagesCoroutine());
	}
	
	IEnumerator LoadImagesCoroutine()
	{
		// Asks for user data every 0.5 s until an id arrives. After the eleventh try cnt exceeds
		// 10 and loading stops, about 5.5 s in, with the pictures left unloaded.
		while (string.IsNullOrEmpty(FacebookManager.user_id))
		{
			FacebookManager.Instance.GetUserData();
			yield return new WaitForSeconds(0.5f);
			cnt++;
			if (cnt > 10) 
			{
				yield break;
			}
		}
		
		if (cnt > 10) yield break;
		
		// The first picture is awaited before the others are requested for the same user id
		// without waiting.
		yield return StartCoroutine(ImageCache.Instance.GetImageCo(FacebookManager.user_id, user_pics[0].GetComponent<Renderer>().material)); 
		
		for(int i = 1; i < user_pics.Length; i++){
			ImageCache.Instance.GetImage(FacebookManager.user_id, user_pics[i].GetComponent<Renderer>().material);
		}
	}
	
	
	void Back ()
	{
		if (null != main)
		{
			main.SetActive(true);
		}
		
		// During a run, closing hands control back to the game. It also clears main on the shop
		// and the gem popup, so neither returns to this panel.
		if (null != Player.Instance)
		{
			Player.Instance.menumode = false;
			ChallengeManager.Instance.SetupCurrentChallenge();
			shop.main = null;
			popup_nogem.main = null;
			popup_nogem.gameObject.SetActive(false);
		}

		gameObject.SetActive(false);
	}
	
	void BuyItem (string type)
	{
		
		// Each size needs a minimum balance before the server call: 1 needs 2 gems for 10 prints,
		// 2 needs 5 for 30, 3 needs 12 for 100, 4 needs 25 for 250, 5 needs 45 for 500. With no
		// connection nothing is stored, and an unknown type does nothing.
		if(!Util.IsInternetConnection())
		{
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
			return;
		}
		
		
		if(type == "1")
		{
			if(PlayerPrefsM.gems >= 2)
			{
				buy_type = type;
				StartCoroutine(BuyShows(10));
			}
			else
			{
				openGemBuyPopup();
			}
		}
		else if(type == "2")
		{
			if(PlayerPrefsM.gems >= 5)
			{
				buy_type = type;
				StartCoroutine(BuyShows(30));
			}
			else
			{
				openGemBuyPopup();
			}
		}
		else if(type == "3")
		{
			if(PlayerPrefsM.gems >= 12)
			{
				buy_type = type;
				StartCoroutine(BuyShows(100));
			}
			else
			{
				openGemBuyPopup();
			}
		}
		else if(type == "4")
		{
			if(PlayerPrefsM.gems >= 25)
			{
				buy_type = type;
				StartCoroutine(BuyShows(250));
			}
			else
			{
				openGemBuyPopup();
			}
		}
		else if(type == "5")
		{
			if(PlayerPrefsM.gems >= 45)
			{
				buy_type = type;
				StartCoroutine(BuyShows(500));
			}
			else
			{
				openGemBuyPopup();
			}
		}
	}
	
	/// <summary>
	/// Replays the stored purchase, for example after a Facebook login. With nothing stored it
	/// closes the panel.
	/// </summary>
	void BuyPreviousADs()
	{
		if(!string.IsNullOrEmpty(buy_type))
		{
			BuyItem(buy_type);
		}
		else
		{
			Back();
		}
	}
	
	IEnumerator BuyShows(int num)
	{
		
		// When not logged in, the purchase stops here with buy_type still set, and next_action
		// names BuyPreviousADs so the purchase can be repeated. During a run the connecting popup
		// is shown.
		if(!FB.IsLoggedIn)
		{
			FacebookManager.FBmode = true;
			FacebookManager.login_failed = false;
			FacebookManager.Instance.next_action = "BuyPreviousADs";
			
			if(Player.Instance != null)
			{
				popup_conn.SetActive(true);
			}
			yield break;
		}
		else
		{
			if(Player.Instance != null)
			{
				popup_conn.SetActive(false);
			}
		}
		
		if(popupStatus != null)
		{
			popupStatus.ShowStatusWOCloseBtn(TextManager.Instance.GetLoc("@purchasing_ads"));
		}
		
		string user_pic_url = Util.GetPictureURL(FacebookManager.user_id, 128, 128);
		string imageUrl = string.Empty;
		
		// The Graph request answers later through the callback. On an error it falls back to the
		// request URL itself, and the loop before the upload waits until imageUrl has been filled.
		FB.API(user_pic_url, HttpMethod.GET, delegate (IGraphResult result) { 
			if (result.Error != null) 
			{
				imageUrl = user_pic_url;
			}
			else
			{
				imageUrl = Util.DeserializePictureURLString(result.RawResult);
			}
		});
		
		WWWForm form = new WWWForm();
		
		// Starts the tries again, as LoadImagesCoroutine may have used up the count they share.
		cnt = 0;
		while (string.IsNullOrEmpty(FacebookManager.user_id))
		{
			FacebookManager.Instance.GetUserData();
			yield return new WaitForSeconds(0.5f);
			cnt++;
			if (cnt > 10) 
			{
				ShowStatusText(TextManager.Instance.GetLoc("@error_on_buy_ads"));
				yield break;
			}
		}
		
		if (cnt > 10) yield break;
		
		form.AddField("user_fb_id", FacebookManager.user_id);
		form.AddField("first_name", FacebookManager.first_name);
		form.AddField("last_name", FacebookManager.last_name);
		form.AddField("prints_nb", num);
		// Sends the stored is_free_gems value, which PlayerPrefs returns as 0 when the key was
		// never set.
		form.AddField("buy_for_free_game", PlayerPrefs.GetInt("is_free_gems"));
		
		while (string.IsNullOrEmpty(imageUrl))
		{
			yield return new WaitForSeconds(1f);
		}
		form.AddField("pic_link", imageUrl);
		
		
		// Posts the form to buyAdsPrints.php under the server base URL; the coroutine resumes once
		// a response or an error arrives.
		WWW download = new WWW(Constants.SERVER_URL + "buyAdsPrints.php", form);
		yield return download;
		
		// The waiting status opened before the request is closed before the reply is read.
		popupStatus.SendMessage("Close");
		
		try
		{
			if(string.IsNullOrEmpty(download.error))
			{
				string cleared_response = Util.ClearResponse(download.text);
				
				if(!string.IsNullOrEmpty(cleared_response))
				{
					// Success needs a JSON object with status "OK" and a data list whose first
					// entry has return "true". Anything else, such as missing entries or an empty
					// list, ends in the error status through either an else branch or the catch.
					var deserialized = Json.Deserialize(cleared_response) as IDictionary;
					var data = deserialized["data"] as IList;
					var map = data[0] as IDictionary;
					
					
					if("OK".Equals(deserialized["status"]) && "true".Equals(map["return"]))
					{
						//gems
						if(buy_type == "1")
						{
							ShopManager.ModGems(-2);
						}
						else if(buy_type == "2")
						{
							ShopManager.ModGems(-5);
						}
						else if(buy_type == "3")
						{
							ShopManager.ModGems(-8);
						}
						else if(buy_type == "4")
						{
							ShopManager.ModGems(-15);
						}
						else if(buy_type == "5")
						{
							ShopManager.ModGems(-25);
						}
						
						// num is the print count chosen in BuyItem, and it is shown in the dialog
						// text.
						ShowShareDialog(num);
					}
					else
					{
						ShowStatusText(TextManager.Instance.GetLoc("@error_on_buy_ads"));
					}
				}
				else
				{
					ShowStatusText(TextManager.Instance.GetLoc("@error_on_buy_ads"));
				}
			}
			else
			{
				ShowStatusText(TextManager.Instance.GetLoc("@error_on_buy_ads"));
			}
		}
		catch (Exception)
		{
			ShowStatusText(TextManager.Instance.GetLoc("@error_on_buy_ads"));
		}
		
		// Reached after every server reply, good or bad. The early exits above leave buy_type set.
		buy_type = string.Empty;
	}
	
	/// <summary>
	/// During a run, the panel also closes itself three seconds after the message, through
	/// ClosePopup and Back.
	/// </summary>
	void ShowStatusText (string textToShow)
	{
		if(popupStatus != null)
		{
			popupStatus.ShowStatus(textToShow);
		}
		
		if (Player.Instance != null)
		{
			StartCoroutine(ClosePopup());
		}
	}
	
	
	IEnumerator ClosePopup()
	{
		yield return new WaitForSeconds(3.0f);
		Back();
	}
	
	/// <summary>
	/// Pointing main at this panel makes the gem popup return here when closed, and during a run
	/// the shop as well.
	/// </summary>
	void openGemBuyPopup()
	{
		if (null != Player.Instance)
		{
			shop.main = gameObject;
		}
		
		popup_nogem.main = gameObject;
		popup_nogem.gameObject.SetActive(true);
	}
	
	
	void ShowShareDialog(int num)
	{
		// The localized format takes the game name for both of its placeholders.
		post_msg = string.Format (TextManager.Instance.GetLoc("@fb_post_text_ads"), Constants.GAME_NAME, Constants.GAME_NAME);
		
		share_go = Instantiate(share_prefab);
		share_go.transform.parent = transform;
		share_go.transform.localPosition = share_prefab.transform.localPosition;
		// The content moves to z -40 while the share card is shown, and CloseSharing puts it back
		// at zero.
		content_go.transform.localPosition = new Vector3(0, 0, -40);
		
		StarringYouAdFbShare  share_card = share_go.GetComponent<StarringYouAdFbShare>();
		
		string fb_name = FacebookManager.first_name;
		string fb_last_name = FacebookManager.last_name;
		
		// First and last names are each cut to 15 characters plus "..." and placed on two lines.
		// For example, a 20-character first name shows its first 15 characters followed by "...".
		if(fb_name.Length > 15)
		fb_name = fb_name.Substring(0, 15) + "...";
		
		fb_name += "\n";
		
		if(fb_last_name.Length > 15)
		fb_name += fb_last_name.Substring(0, 15) + "...";
		else fb_name += fb_last_name;
		
		// Loops over users_pics and indexes fb_names with the same i, so the card needs at least
		// as many name labels as pictures.
		for(int i = 0; i < share_card.users_pics.Length; i++)
		{
			share_card.fb_names[i].text = fb_name;
			ImageCache.Instance.GetImage(FacebookManager.user_id, share_card.users_pics[i].GetComponent<Renderer>().material);
		}
		
		dialog_text.text = string.Format(TextManager.Instance.GetLoc("@selected_inform_your_friends_to_collect_with_you"), num);
		dialog_go.SetActive(true);
	}
	
	void CloseSharing()
	{
		if (null != share_go)
			Destroy(share_go);
		
		content_go.transform.localPosition = Vector3.zero;
		dialog_go.SetActive(false);
	}
	
	void FacebookShare()
	{
		if(Util.IsInternetConnection())
		{
			if(FacebookManager.Instance != null)
			{
				dialog_go.SetActive(false);
				// login_failed, next_action and param are all set before ShareScreen. param "AD"
				// stays set until ImageSharedSuccess or ImageSharedError clears it.
				FacebookManager.login_failed = true;
				FacebookManager.Instance.next_action = string.Empty;
				FacebookManager.Instance.param = "AD";
				FacebookManager.Instance.post_message = post_msg;
				FacebookManager.Instance.ShareScreen();
			}
			else
			{
				popupStatus.ShowStatus(TextManager.Instance.GetLoc("@fb_share_error"));
			}
		}
		else
		{
			popupStatus.gameObject.SetActive(true);
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
		}
	}
	
	public void ShowPopupConnecting()
	{
		popupStatus.ShowStatusWOCloseBtn(TextManager.Instance.GetLoc("@connecting..."));
	}
	
	void ImageSharedSuccess()
	{
		FacebookManager.Instance.param = string.Empty;
		CloseSharing();
		popupStatus.ShowStatus(TextManager.Instance.GetLoc("@shared_starring_you_on_fb"));
	}
	
	/// <summary>
	/// Reopens the share dialog so sharing can be tried again. It shows the given text, or a
	/// generic error when the text is empty.
	/// </summary>
	void ImageSharedError(string text)
	{
		FacebookManager.Instance.param = string.Empty;
		dialog_go.SetActive(true);
		
		if(string.IsNullOrEmpty(text))
		{
			popupStatus.ShowStatus(TextManager.Instance.GetLoc("@fb_share_error"));
		}
		else
		{
			popupStatus.ShowStatus(text);
		}
	}
}
