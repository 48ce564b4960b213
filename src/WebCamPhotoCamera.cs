/*
 * Runs a selfie screen. The device camera streams onto a renderer while the user picks a picture
 * from a scroll list of shipped thumbnails, plus ones downloaded from the server. The user takes a
 * screen capture over that picture, adds a greeting, captures again and saves the result to the
 * Android gallery, then may share it. Owned pictures are kept as a comma-joined name list in
 * PlayerPrefs: the first shipped thumbnail is free and the others are bought for gems through
 * isBoughtImage. Screens are switched by toggling panels, and BackToMainMenu reads those panel
 * states and is_on_publish_screen to step back to the selector or close the whole manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ANMiniJSON;

public class WebCamPhotoCamera : MonoBehaviour
{
	/// <summary>
	/// The live camera texture is shown on this renderer's material, and its transform is scaled
	/// and rotated to match the device and orientation.
	/// </summary>
	public Renderer rawImage;
	public Quaternion baseRotation;
	/// <summary>
	/// HideButtons hides these objects so they stay out of the screen capture, and ShowButtons
	/// shows them again.
	/// </summary>
	public GameObject[] hideBeforeScreenshot;
	public GameObject switchButton;
	public GameObject backButton;
	public GameObject closeButton;
	/// <summary>
	/// These objects are turned off while the selfie screen is open and turned back on when it
	/// closes.
	/// </summary>
	public GameObject[] objsActivateOnBack;
	/// <summary>
	/// CloseSelfieManager destroys this object as a whole.
	/// </summary>
	public GameObject selfies_manager;
	public Button take_photo_button;
	public Text take_photo_text;
	public ScrollRect scrollRect;
	public GameObject scrollItem;
	public GameObject scrollMoreItem;
	public Transform scrollContent;
	public Image selfieImage;
	public GameObject scrollPanel;
	public GameObject takePhotoPanel;
	public GameObject applyGreetingsPanel;
	public GameObject saveSelfieWithGreetingsPanel;
	public GameObject noGemsPanel;
	public GameObject freeGreetingsText;
	public GameObject buyGreetingsText;
	public GameObject gemGreetingsText;
	public GameObject greetingsTextEmpty;
	public Text inputGreetingsText;
	public Image selfiePhotoContainer;
	public Text greetingsTextOnSelfie;
	public GameObject saveSelfieWithGreetingsButton;
	public Text[] labelsToLocalize;
	public PopupStatusNewUI psnui;
	public GameObject shareBtnGO;
	public GameObject shareImgGO;

	private Transform objectToTransform;
	private WebCamTexture webCamTexture;
	private WebCamDevice[] devices;
	private float x;
	private float y;
	private bool isLoaded;
	private bool canUpdate;
	/// <summary>
	/// Set once the greeting fee is paid. OnEnable does not reset it, so later greetings on this
	/// instance cost nothing.
	/// </summary>
	private bool canApplyGreetings;
	/// <summary>
	/// The labels hold localization keys until the first enable; translating them again would look
	/// up already translated text as a key.
	/// </summary>
	private bool localized;
	/// <summary>
	/// True after a save shows the finished photo, so Back returns to the selector instead of
	/// closing.
	/// </summary>
	private bool is_on_publish_screen;
	private string[] boughtPics;
	/// <summary>
	/// Holds the orientation at enable time, restored on close after autorotation was opened to
	/// every direction.
	/// </summary>
	private ScreenOrientation prevScrOrient;
	private Texture2D selfiePhoto;
	private GameObject more_btn;
	private TextManager tgm;
	/// <summary>
	/// prevListCount stays -1. LoadMorePhotos sets currentListCount to the download count, so
	/// Update sees a difference once, rebinds listeners and sets currentListCount back to -1.
	/// </summary>
	private int prevListCount = -1;
	private int currentListCount = -1;
	/// <summary>
	/// Holds the names from the server list in download order; index i must match the i-th
	/// downloaded entry.
	/// </summary>
	private List<string> more_images_names = new List<string>();
	/// <summary>
	/// Holds the buttons created for downloaded thumbnails; Update binds their click listeners.
	/// </summary>
	private List<GameObject> tempList = new List<GameObject>();

	#region Unity lifecycle

	void OnEnable()
	{
		prevScrOrient = Screen.orientation;
		tgm = TextManager.Instance;
		// Download state is reset so a new More request starts with empty lists and counts.
		tempList.Clear();
		prevListCount = -1;
		currentListCount = -1;
		more_images_names.Clear();
		is_on_publish_screen = false;

		if (!localized)
		{
			for (int i = 0; i < labelsToLocalize.Length; i++)
			{
				labelsToLocalize[i].text = tgm.GetLoc(labelsToLocalize[i].text);
			}
			localized = true;
		}

		isLoaded = false;
		psnui.Close();

		StartCoroutine(onEnableCoroutine());

		// Paired with the removal in OnDisable so handlers do not pile up over repeated enables.
		DeviceOrientationChange.OnOrientationChange += OnOrientationChangeCode;

		if (null != UnityAnalyticsIntegration.Instance)
		{
			UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("starring_you", 1);
		}
	}

	void OnDisable()
	{
		DeviceOrientationChange.OnOrientationChange -= OnOrientationChangeCode;
	}

	void Update()
	{
		if (canUpdate)
		{
			// Applies the camera's reported video rotation on top of the rotation saved at setup,
			// every frame while the camera runs.
			objectToTransform.rotation = baseRotation * Quaternion.AngleAxis(webCamTexture.videoRotationAngle, Vector3.forward);
		}

		// Rebind click listeners of downloaded pictures once the list changed
		if (currentListCount != prevListCount)
		{
			// Resetting to -1 makes this rebind run only once per finished download pass.
			currentListCount = prevListCount;

			MorePhotoItem item = null;
			for (int i = 0; i < tempList.Count; i++)
			{
				// A fresh copy per pass is needed, because the lambda would otherwise capture the
				// shared loop variable and every button would use its final value.
				int index = i;
				item = tempList[index].GetComponent<MorePhotoItem>();
				item.morePhotoButton.onClick.RemoveAllListeners();
				// isLocal false routes clicks to LoadOrigSelfieImage, which downloads the full
				// picture.
				item.morePhotoButton.onClick.AddListener(() => OnMorePhotoSelect(tempList[index].name, false));
			}
		}
	}

	#endregion

	private void OnOrientationChangeCode(DeviceOrientation orientation)
	{
		SetupRightDirection();
	}

	private IEnumerator onEnableCoroutine()
	{
		yield return new WaitForEndOfFrame();

		// One frame is waited before each deactivation, spreading the work over frames.
		for (int i = 0; i < objsActivateOnBack.Length; i++)
		{
			yield return new WaitForEndOfFrame();
			objsActivateOnBack[i].SetActive(false);
		}

		yield return new WaitForEndOfFrame();

		// All four directions are allowed while the camera is open; CloseSelfieManager goes back
		// to landscape only.
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;

		yield return new WaitForEndOfFrame();

		devices = WebCamTexture.devices;
		webCamTexture = new WebCamTexture();

		// With no camera, objectToTransform stays unset and canUpdate stays false, so Update never
		// touches the camera image.
		if (devices.Length > 0)
		{
			webCamTexture.deviceName = devices[0].name;
			webCamTexture.Play();
			rawImage.material.mainTexture = webCamTexture;
			objectToTransform = rawImage.transform;
			baseRotation = objectToTransform.rotation;
			SetupRightDirection();
			canUpdate = true;
		}

		// With two or more cameras, SwitchCamera moves from devices[0] to devices[1] at once, so
		// devices[1] is shown first.
		if (devices.Length > 1)
		{
			switchButton.SetActive(true);
			SwitchCamera();
		}
		else
		{
			switchButton.SetActive(false);
		}

		// The bought names must be read before LoadLocalImages marks owned thumbnails.
		ReadBoughtImages();
		LoadLocalImages();
	}

	public void SwitchCamera()
	{
		webCamTexture.Stop();
		// Toggles between the first two devices only and needs at least two, which is when the
		// switch button is shown.
		webCamTexture.deviceName = webCamTexture.deviceName == devices[0].name ? devices[1].name : devices[0].name;
		webCamTexture.Play();
		SetupRightDirection();
	}

	public void TakePhoto()
	{
		StartCoroutine(TakePhotoCoroutine());
	}

	public void CloseSM()
	{
		CloseSelfieManager();
	}

	public void BackToMainMenu()
	{
		// A chosen picture, the greeting entry or the published photo steps back to the selector;
		// from the selector itself the whole screen closes.
		if (is_on_publish_screen || selfieImage.gameObject.activeSelf || applyGreetingsPanel.activeSelf)
		{
			shareBtnGO.SetActive(false);
			is_on_publish_screen = false;
			OpenPictureSelector();
		}
		else
		{
			CloseSelfieManager();
		}
	}

	private void CloseSelfieManager()
	{
		canUpdate = false;
		webCamTexture.Stop();
		tempList.Clear();
		// Stops pending downloads and captures before their buttons and panels are destroyed.
		StopAllCoroutines();

		foreach (Transform child in scrollContent)
		{
			Destroy(child.gameObject);
		}

		// Restores landscape-only autorotation and the orientation saved in OnEnable.
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = prevScrOrient;

		for (int i = 0; i < objsActivateOnBack.Length; i++)
		{
			objsActivateOnBack[i].SetActive(true);
		}

		Destroy(selfies_manager);
	}

	/// <summary>
	/// Fill the scroll list with the pictures shipped with the game.
	/// </summary>
	private void LoadLocalImages()
	{
		selfieImage.gameObject.SetActive(false);

		Texture2D[] thumbs = Resources.LoadAll<Texture2D>("SelfiesThumbs");

		// The first picture is free
		if (boughtPics.Length > 0 && string.IsNullOrEmpty(boughtPics[0]))
		{
			// An empty first entry means nothing is saved yet, since an empty PlayerPrefs string
			// splits into one empty name. For example, with no key the list is [""], which becomes
			// [first thumbnail name] and is saved. At least one thumbnail must exist.
			boughtPics[0] = thumbs[0].name;
			SaveBoughtImages();
		}

		MorePhotoItem item = null;

		// After the first build only the owned markers are refreshed. Markers are set and never
		// cleared, and downloaded buttons are refreshed too.
		if (isLoaded)
		{
			for (int i = 0; i < scrollContent.childCount; i++)
			{
				Transform child = scrollContent.GetChild(i);
				item = child.GetComponent<MorePhotoItem>();

				if (null != item)
				{
					for (int j = 0; j < boughtPics.Length; j++)
					{
						if (boughtPics[j].Equals(child.gameObject.name))
						{
							item.isBoughtPicture.SetActive(true);
							break;
						}
					}
				}
			}
		}
		else
		{
			isLoaded = true;

			for (int i = 0; i < thumbs.Length; i++)
			{
				GameObject newButton = Instantiate<GameObject>(scrollItem);
				item = newButton.GetComponent<MorePhotoItem>();
				item.morePhotoImage.sprite = Sprite.Create(thumbs[i], new Rect(0f, 0f, thumbs[i].width, thumbs[i].height), Vector2.zero);
				// The button name is the key in boughtPics and the file name under SelfiesPhotos.
				newButton.name = thumbs[i].name;

				// newButton is a fresh variable each pass, so each button passes its own name.
				item.morePhotoButton.onClick.AddListener(() => OnMorePhotoSelect(newButton.name, true));
				item.morePhotoImage.SetNativeSize();

				newButton.transform.SetParent(scrollContent);
				newButton.transform.localScale = Vector3.one;

				for (int j = 0; j < boughtPics.Length; j++)
				{
					if (boughtPics[j].Equals(newButton.name))
					{
						item.isBoughtPicture.SetActive(true);
						break;
					}
				}
			}

			// The More button sits after the shipped thumbnails, and its sentinel name sends
			// clicks to LoadMorePhotos.
			more_btn = Instantiate<GameObject>(scrollMoreItem);
			more_btn.transform.SetParent(scrollContent);
			more_btn.transform.localScale = Vector3.one;

			item = more_btn.GetComponent<MorePhotoItem>();
			item.morePhotoButton.onClick.AddListener(() => OnMorePhotoSelect("OnMoreButtonClick", false));
		}

		thumbs = null;
		Resources.UnloadUnusedAssets();

		scrollPanel.SetActive(true);
		scrollContent.gameObject.SetActive(true);

		// Layout is rebuilt before and after scrolling to the top so the position applies to the
		// full content.
		Canvas.ForceUpdateCanvases();
		scrollRect.verticalNormalizedPosition = 1f;
		Canvas.ForceUpdateCanvases();
	}

	public void OpenPictureSelector()
	{
		LoadLocalImages();
		ShowButtons();

		// A photo stops the camera, so the next photo needs it playing again.
		if (devices.Length > 0)
		{
			webCamTexture.Play();
		}

		applyGreetingsPanel.SetActive(false);
		takePhotoPanel.SetActive(false);
		selfieImage.gameObject.SetActive(false);

		selfiePhotoContainer.sprite = null;
		selfiePhotoContainer.gameObject.SetActive(false);

		GC.Collect();

		scrollPanel.SetActive(true);
		scrollContent.gameObject.SetActive(true);
	}

	public void OnMorePhotoSelect(string selectedSpriteName, bool isLocal)
	{
		// The More button's sentinel name is checked first, so a picture with that name would
		// never be selected.
		if (selectedSpriteName == "OnMoreButtonClick")
		{
			StartCoroutine(LoadMorePhotos());
		}
		else if (isLocal)
		{
			LoadLocalSelectedPhoto(selectedSpriteName);
		}
		else
		{
			StartCoroutine(LoadOrigSelfieImage(selectedSpriteName));
		}
	}

	public void SaveImageToGallery()
	{
		StartCoroutine(SaveImageToGalleryCoroutine());
	}

	public void ApplyGreetings()
	{
		// The first use charges 2 gems when ModGems(-2) returns true, and a false result opens the
		// no-gems panel. For example, paying and then entering blank text shows the empty warning,
		// and the retry is not charged because the flag stays set.
		if (!canApplyGreetings && ShopManager.ModGems(-2))
		{
			if (null != UnityAnalyticsIntegration.Instance)
			{
				UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("starring_you_purchase_for_gems", 2);
			}
			canApplyGreetings = true;
		}
		else if (!canApplyGreetings)
		{
			noGemsPanel.SetActive(true);
			return;
		}

		if (inputGreetingsText.text.Trim().Length == 0)
		{
			greetingsTextEmpty.SetActive(true);
			return;
		}

		greetingsTextEmpty.SetActive(false);
		// The trimmed text is laid over the selfie, and the next TakePhoto sees the save panel
		// open and saves that capture.
		greetingsTextOnSelfie.text = inputGreetingsText.text.Trim();
		greetingsTextOnSelfie.gameObject.SetActive(true);

		applyGreetingsPanel.SetActive(false);
		saveSelfieWithGreetingsPanel.SetActive(true);
		backButton.SetActive(true);
		closeButton.SetActive(true);
	}

	private IEnumerator TakePhotoCoroutine()
	{
		yield return new WaitForEndOfFrame();

		HideButtons();

		if (saveSelfieWithGreetingsPanel.activeSelf)
		{
			saveSelfieWithGreetingsButton.SetActive(false);
		}

		// Waiting for the end of frame lets the frame render without the hidden buttons before the
		// screen is read.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;

		// Reads the whole screen, camera image and overlays together, into an RGB24 texture; for
		// example, a 1920x1080 screen gives a 1920x1080 photo.
		selfiePhoto = new Texture2D(width, height, TextureFormat.RGB24, false);
		selfiePhoto.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		selfiePhoto.Apply();

		GC.Collect();

		yield return new WaitForEndOfFrame();

		// Stopping the camera freezes the preview until OpenPictureSelector plays it again.
		webCamTexture.Stop();

		yield return new WaitForEndOfFrame();

		// The second capture, with the greeting visible, is saved. The first capture is shown
		// stretched over its container and the greeting panel opens.
		if (saveSelfieWithGreetingsPanel.activeSelf)
		{
			saveSelfieWithGreetingsButton.SetActive(true);
			SaveImageToGallery();
		}
		else
		{
			selfieImage.gameObject.SetActive(false);

			selfiePhotoContainer.sprite = Sprite.Create(selfiePhoto, new Rect(0f, 0f, selfiePhoto.width, selfiePhoto.height), Vector2.zero);
			selfiePhotoContainer.rectTransform.offsetMin = Vector2.zero;
			selfiePhotoContainer.rectTransform.offsetMax = Vector2.zero;
			selfiePhotoContainer.gameObject.SetActive(true);

			takePhotoPanel.SetActive(false);
			applyGreetingsPanel.SetActive(true);
		}

		yield return new WaitForEndOfFrame();
	}

	private void ReadBoughtImages()
	{
		// Names are comma-separated, so a name holding a comma would split apart on the next read.
		boughtPics = PlayerPrefs.GetString("boughtPics").Split(new char[] { ',' });
	}

	private void SaveBoughtImages()
	{
		if (boughtPics != null && boughtPics.Length > 0)
		{
			string joined = string.Empty;

			for (int i = 0; i < boughtPics.Length; i++)
			{
				// Joins with commas and no trailing comma; for example, ["a","b"] becomes "a,b".
				joined += boughtPics[i];

				if (i + 1 < boughtPics.Length)
				{
					joined += ",";
				}
			}

			PlayerPrefs.SetString("boughtPics", joined);
			PlayerPrefs.Save();
		}
	}

	private void HideButtons()
	{
		for (int i = 0; i < hideBeforeScreenshot.Length; i++)
		{
			hideBeforeScreenshot[i].SetActive(false);
		}

		// The device list is read again before deciding whether the switch button exists.
		devices = WebCamTexture.devices;

		if (devices.Length > 1)
		{
			switchButton.SetActive(false);
		}
	}

	private void ShowButtons()
	{
		for (int i = 0; i < hideBeforeScreenshot.Length; i++)
		{
			hideBeforeScreenshot[i].SetActive(true);
		}

		if (devices.Length > 1)
		{
			switchButton.SetActive(true);
		}
	}

	/// <summary>
	/// Scale and mirror the camera image for the current device and orientation.
	/// </summary>
	private void SetupRightDirection()
	{
		// Width doubles in landscape. For example, orthographicSize 5 gives x = 10 in portrait and
		// 20 in landscape, and a 1280x720 feed gives y = 10*720/1280 = 5.625 in portrait.
		float factor = 2f;

		if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			factor *= 2f;
		}

		x = Camera.main.orthographicSize * factor;
		y = x * webCamTexture.height / webCamTexture.width;

		for (int i = 0; i < devices.Length; i++)
		{
			if (webCamTexture.deviceName == devices[i].name)
			{
				// Front cameras are mirrored horizontally. Rear cameras flip both axes, a half
				// turn, in portrait and keep their sign in landscape.
				if (devices[i].isFrontFacing)
				{
					objectToTransform.localScale = new Vector3(-x, y, 1f);
				}
				else if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
				{
					objectToTransform.localScale = new Vector3(x, y, 1f);
				}
				else
				{
					objectToTransform.localScale = new Vector3(-x, -y, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Download the thumbnails of extra pictures from the server.
	/// </summary>
	private IEnumerator LoadMorePhotos()
	{
		// Waits one frame before starting.
		yield return 0;

		if (!Util.IsInternetConnection())
		{
			psnui.ShowStatus(tgm.GetLoc("@no_internet"));
			yield break;
		}

		psnui.ShowStatusWOClose(tgm.GetLoc("@loading_more_images"));

		// The reply is JSON holding a data list of objects that carry image_name.
		WWW request = new WWW(Constants.SERVER_URL + "getSelfieThumbs.php");
		yield return request;

		if (string.IsNullOrEmpty(request.error))
		{
			string responseStr = Util.ClearResponse(request.text);

			if (!string.IsNullOrEmpty(responseStr))
			{
				IDictionary json = Json.Deserialize(responseStr) as IDictionary;
				IList dataList = json["data"] as IList;

				// Thumbnails are fetched one at a time; a failed one shows an error and the loop
				// goes on to the next.
				for (int i = 0; i < dataList.Count; i++)
				{
					IDictionary data = dataList[i] as IDictionary;
					// more_images_names must start empty so that index i is the name just added;
					// OnEnable clears it.
					more_images_names.Add(data["image_name"].ToString());

					WWW www = new WWW(Constants.SERVER_URL + Constants.SERVER_SELFIES_THUMBS_URL + more_images_names[i]);
					yield return www;

					try
					{
						if (www.error == null && www.texture != null)
						{
							GameObject newButton = Instantiate<GameObject>(scrollItem);
							MorePhotoItem item = newButton.GetComponent<MorePhotoItem>();
							item.morePhotoImage.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.zero);
							newButton.name = more_images_names[i];
							item.morePhotoImage.SetNativeSize();

							newButton.transform.SetParent(scrollContent);
							newButton.transform.localScale = Vector3.one;

							for (int j = 0; j < boughtPics.Length; j++)
							{
								if (boughtPics[j].Equals(newButton.name))
								{
									item.isBoughtPicture.SetActive(true);
									break;
								}
							}

							// No listener is added here; Update binds them once currentListCount
							// changes.
							tempList.Add(newButton);
						}
						else
						{
							psnui.ShowStatus(tgm.GetLoc("@error_on_image_loading"));
						}
					}
					catch (Exception)
					{
						psnui.ShowStatus(tgm.GetLoc("@error_on_image_loading"));
					}

					www.Dispose();
				}

				if (tempList.Count > 0)
				{
					currentListCount = tempList.Count;
				}

				// Hidden after a pass over the list. After a request error or an empty reply it
				// stays visible for another try.
				more_btn.SetActive(false);
				psnui.Close();
			}
			else
			{
				psnui.ShowStatus(tgm.GetLoc("@error_on_more_images_loading"));
			}
		}
		else
		{
			psnui.ShowStatus(tgm.GetLoc("@error_on_more_images_loading"));
		}

		if (request != null)
		{
			request.Dispose();
		}
		request = null;
	}

	private IEnumerator LoadOrigSelfieImage(string selectedSpriteName)
	{
		// The ownership check, with a purchase if needed, runs before the connectivity check.
		if (!isBoughtImage(selectedSpriteName))
		{
			yield break;
		}

		if (!Util.IsInternetConnection())
		{
			psnui.ShowStatus(tgm.GetLoc("@no_internet"));
			yield break;
		}

		// The full picture is fetched from the originals path under the same name as its
		// thumbnail.
		WWW www = new WWW(Constants.SERVER_URL + Constants.SERVER_SELFIES_ORIG_URL + selectedSpriteName);
		yield return www;

		try
		{
			if (www.error == null && www.texture != null)
			{
				scrollPanel.SetActive(false);
				takePhotoPanel.SetActive(true);

				selfieImage.gameObject.SetActive(true);
				selfieImage.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.zero);
				selfieImage.SetNativeSize();

				Resources.UnloadUnusedAssets();

				selfieImage.GetComponent<DragListener>().ReadDefaults();
				scrollContent.gameObject.SetActive(false);
			}
			else
			{
				psnui.ShowStatus(tgm.GetLoc("@error_on_image_loading"));
			}
		}
		catch (Exception)
		{
			psnui.ShowStatus(tgm.GetLoc("@error_on_image_loading"));
		}

		if (www != null)
		{
			www.Dispose();
		}
		www = null;
	}

	private void LoadLocalSelectedPhoto(string selectedSpriteName)
	{
		if (!isBoughtImage(selectedSpriteName))
		{
			return;
		}

		scrollContent.gameObject.SetActive(false);

		// The full photo must exist in Resources under SelfiesPhotos with the thumbnail's name.
		Texture2D photo = Resources.Load<Texture2D>("SelfiesPhotos/" + selectedSpriteName);

		scrollPanel.SetActive(false);
		takePhotoPanel.SetActive(true);

		selfieImage.gameObject.SetActive(true);
		selfieImage.sprite = Sprite.Create(photo, new Rect(0f, 0f, photo.width, photo.height), Vector2.zero);
		selfieImage.SetNativeSize();

		photo = null;
		Resources.UnloadUnusedAssets();

		selfieImage.GetComponent<DragListener>().ReadDefaults();
	}

	/// <summary>
	/// Check whether the picture is owned, buying it for gems if it is not.
	/// </summary>
	private bool isBoughtImage(string selectedSpriteName)
	{
		bool bought = false;

		// An owned name returns true without any charge.
		for (int i = 0; i < boughtPics.Length; i++)
		{
			if (boughtPics[i].Equals(selectedSpriteName))
			{
				return true;
			}
		}

		// Otherwise 5 gems are requested through ModGems(-5). On success the name is appended and
		// saved; for example, ["a"] buying "b" becomes ["a","b"], stored as "a,b".
		if (!bought && ShopManager.ModGems(-5))
		{
			string[] oldPics = boughtPics;
			boughtPics = new string[boughtPics.Length + 1];

			for (int i = 0; i < oldPics.Length; i++)
			{
				boughtPics[i] = oldPics[i];
			}

			boughtPics[oldPics.Length] = selectedSpriteName;
			SaveBoughtImages();
			bought = true;

			if (null != UnityAnalyticsIntegration.Instance)
			{
				UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("starring_you_purchase_new_image", 1);
				UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("starring_you_purchase_for_gems", 5);
			}
		}
		else if (!bought)
		{
			// On refusal the no-gems panel opens and the caller gets false.
			noGemsPanel.SetActive(true);
			bought = false;
		}

		return bought;
	}

	private void OnImageSaved(GallerySaveResult result)
	{
		// Unsubscribes itself so each save reports once and later saves do not stack handlers.
		SA.Common.Pattern.Singleton<AndroidCamera>.Instance.OnImageSaved -= OnImageSaved;

		if (result.IsSucceeded)
		{
			AN_PoupsProxy.showMessage("Saved", "Your photo is saved in your gallery", AndroidDialogTheme.ThemeDeviceDefaultDark);
		}
		else
		{
			AN_PoupsProxy.showMessage("Failed", "Image save to gallery failed", AndroidDialogTheme.ThemeDeviceDefaultDark);
		}
	}

	private IEnumerator SaveImageToGalleryCoroutine()
	{
		// The timestamp runs to the second, so captures in different seconds get distinct file
		// names.
		string dateAndTimeVar = DateTime.Now.ToString("yyyy_MM_dd_HH-mm-ss");
		string selfiePhotoName = string.Format("GarfieldSelfie_{0}.png", dateAndTimeVar);

		yield return new WaitForEndOfFrame();

		// Subscribed before the save call so the result event is not missed.
		SA.Common.Pattern.Singleton<AndroidCamera>.Instance.OnImageSaved += OnImageSaved;
		SA.Common.Pattern.Singleton<AndroidCamera>.Instance.SaveImageToGallery(selfiePhoto, selfiePhotoName);

		// The greeting is cleared after the save is requested, so the next greeting starts blank.
		inputGreetingsText.text = string.Empty;
		greetingsTextOnSelfie.text = string.Empty;
		greetingsTextOnSelfie.gameObject.SetActive(false);

		yield return 0;

		// Shows the finished-photo screen with the share button; is_on_publish_screen makes Back
		// return to the selector.
		takePhotoPanel.SetActive(false);
		applyGreetingsPanel.SetActive(false);
		saveSelfieWithGreetingsPanel.SetActive(false);
		backButton.SetActive(true);
		closeButton.SetActive(true);
		selfieImage.gameObject.SetActive(true);
		shareBtnGO.SetActive(true);

		is_on_publish_screen = true;
	}

	public void FacebookShare()
	{
		if (Util.IsInternetConnection())
		{
			if (FacebookManager.Instance != null)
			{
				// The share image is shown and navigation hidden while the share runs;
				// ImageSharedSuccess or ImageSharedError restores them.
				shareImgGO.SetActive(true);
				shareBtnGO.SetActive(false);
				backButton.SetActive(false);
				closeButton.SetActive(false);

				FacebookManager.login_failed = true;
				FacebookManager.Instance.next_action = string.Empty;
				// Fields are set on the manager before ShareScreen: param tags this as a selfie
				// share, and the post text fills the game name into a localized format.
				FacebookManager.Instance.param = "selfie";
				FacebookManager.Instance.post_message = string.Format(TextManager.Instance.GetLoc("@fb_post_text_selfie"), Constants.GAME_NAME);
				FacebookManager.Instance.ShareScreen();
			}
			else
			{
				psnui.ShowStatus(TextManager.Instance.GetLoc("@fb_share_error"));
			}
		}
		else
		{
			psnui.ShowStatus(TextManager.Instance.GetLoc("@no_internet"));
		}
	}

	public void ShowPopupConnecting()
	{
		psnui.ShowStatusWOClose(TextManager.Instance.GetLoc("@connecting..."));
	}

	private void ImageSharedSuccess()
	{
		// Success clears the share tag and leaves the share button hidden, while the error path
		// brings it back for another try.
		FacebookManager.Instance.param = string.Empty;

		shareImgGO.SetActive(false);
		shareBtnGO.SetActive(false);
		backButton.SetActive(true);
		closeButton.SetActive(true);

		psnui.ShowStatus(TextManager.Instance.GetLoc("@shared_selfie_on_your_fb"));
	}

	private void ImageSharedError(string text)
	{
		FacebookManager.Instance.param = string.Empty;

		shareImgGO.SetActive(false);
		shareBtnGO.SetActive(true);
		backButton.SetActive(true);
		closeButton.SetActive(true);

		// An empty error text falls back to the generic localized share error.
		if (string.IsNullOrEmpty(text))
		{
			psnui.ShowStatus(TextManager.Instance.GetLoc("@fb_share_error"));
		}
		else
		{
			psnui.ShowStatus(text);
		}
	}
}
