/*
 * Drives the selfie screen opened from the menu. Open boots and opens it, and Press invokes a uGUI
 * button's onClick, then runs half a second for it to take effect. Pick presses a picture in the
 * scroll list, and Items lists the list's children by name, in order. Tests check panels, gem
 * counts, the boughtPics pref (a comma-separated list of owned pictures) and the calls recorded by
 * Stubs.Server.GameServer.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelfiesTests
{
	static WebCamPhotoCamera Open (params (string, int)[] prefs)
	{
		TestWorld.Boot (prefs);
		Host.Tap ("main_menu/btn_showselfies");
		return TestWorld.Find<WebCamPhotoCamera> ("SelfieMainCamera");
	}

	static void Press (GameObject button)
	{
		button.GetComponent<Button> ().onClick.Invoke ();
		EngineHost.Run (0.5f);
	}

	static void Pick (WebCamPhotoCamera cam, string picture)
	{
		Press (cam.scrollContent.Find (picture).gameObject);
	}

	static string[] Items (WebCamPhotoCamera cam)
	{
		return cam.scrollContent.Cast<Transform> ().Select (t => t.name).ToArray ();
	}

	[Fact]
	public void OpeningListsTheLocalPicturesWithTheFirstFreeAndBackBringsTheMenuBack ()
	{
		TestWorld.Boot ();
		// Without camera permission, the menu shows a status text and the selfie screen doesn't
		// open.
		Application.cameraAuthorized = false;
		Host.Tap ("main_menu/btn_camerapermission");
		Assert.Equal ("Please, give access to Camera", Object.FindObjectOfType<MenuMain> ().popupStatus.statusText.text);
		Assert.Null (GameObject.Find ("SelfieMainCamera"));

		Application.cameraAuthorized = true;
		Host.Tap ("main_menu/btn_camerapermission");
		WebCamPhotoCamera cam = TestWorld.Find<WebCamPhotoCamera> ("SelfieMainCamera");
		Assert.Null (GameObject.Find ("main_menu"));
		// The list holds three local pictures and then the More item. Only the first is owned, for
		// free, and it is recorded in boughtPics.
		Assert.Equal (new[] { "selfie_1", "selfie_2", "selfie_3", "selfie_more_item(Clone)" }, Items (cam));
		Assert.Equal (new[] { true, false, false }, cam.scrollContent.Cast<Transform> ().Take (3)
			.Select (t => t.GetComponent<MorePhotoItem> ().isBoughtPicture.activeSelf).ToArray ());
		Assert.Equal ("selfie_1", PlayerPrefs.GetString ("boughtPics"));
		Assert.True (cam.switchButton.activeSelf);
		// Portrait autorotation is on while the screen is open and off after Back.
		Assert.True (Screen.autorotateToPortrait);

		Press (cam.backButton);
		Assert.Null (GameObject.Find ("SelfieMainCamera"));
		Host.Find ("main_menu");
		Assert.False (Screen.autorotateToPortrait);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void PickingAnUnownedPictureCostsFiveGemsOrShowsTheNoGemsPanel ()
	{
		WebCamPhotoCamera cam = Open (("gems", 7));
		Pick (cam, "selfie_2");
		// An unowned picture costs 5 gems, taking 7 to 2, and its name is appended to boughtPics.
		Assert.Equal (2, PlayerPrefsM.gems);
		Assert.Equal ("selfie_1,selfie_2", PlayerPrefs.GetString ("boughtPics"));
		Assert.True (cam.takePhotoPanel.activeSelf);
		Assert.False (cam.scrollPanel.activeSelf);
		Assert.Equal (new Vector2 (16, 16), cam.selfieImage.rectTransform.sizeDelta);

		Press (cam.backButton);
		Assert.True (cam.scrollPanel.activeSelf);
		Assert.True (cam.scrollContent.Find ("selfie_2/bought").gameObject.activeSelf);
		Pick (cam, "selfie_3");
		// With 2 gems, the next picture shows the no-gems panel and charges nothing.
		Assert.True (cam.noGemsPanel.activeSelf);
		Assert.Equal (2, PlayerPrefsM.gems);
		Assert.False (cam.takePhotoPanel.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void APhotoTakesAGreetingForTwoGemsOnceAndIsSavedToTheGallery ()
	{
		WebCamPhotoCamera cam = Open (("gems", 2));
		Pick (cam, "selfie_1");
		Press (cam.take_photo_button.gameObject);
		Assert.True (cam.applyGreetingsPanel.activeSelf);
		Assert.False (cam.takePhotoPanel.activeSelf);
		Assert.Equal (Screen.width, (int)cam.selfiePhotoContainer.sprite.rect.width);

		GameObject apply = cam.applyGreetingsPanel.transform.Find ("btn_apply").gameObject;
		// The two gems go on the first Apply, which finds the greeting empty. The second Apply,
		// with text, charges nothing and shows the text trimmed.
		Press (apply);
		Assert.Equal (0, PlayerPrefsM.gems);
		Assert.True (cam.greetingsTextEmpty.activeSelf);
		cam.inputGreetingsText.text = " Hello ";
		Press (apply);
		Assert.Equal (0, PlayerPrefsM.gems);
		Assert.Equal ("Hello", cam.greetingsTextOnSelfie.text);
		Assert.True (cam.saveSelfieWithGreetingsPanel.activeSelf);

		// Clearing the last path first makes the check prove that this save wrote the file.
		AndroidCamera.lastSavedPath = null;
		Press (cam.saveSelfieWithGreetingsButton);
		Assert.True (File.Exists (AndroidCamera.lastSavedPath));
		Assert.StartsWith ("Saved", AN_PoupsProxy.lastShown);
		Assert.True (cam.shareBtnGO.activeSelf);
		Assert.False (cam.greetingsTextOnSelfie.gameObject.activeSelf);

		// Back to the picker for another photo: the camera plays and the switch shows again.
		Press (cam.backButton);
		Assert.True (cam.scrollPanel.activeSelf);
		Assert.True (cam.switchButton.activeSelf);
		Assert.True (((WebCamTexture)cam.rawImage.material.mainTexture).isPlaying);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void MoreAddsTheServersPicturesWhoseFullPictureIsBoughtFromTheServer ()
	{
		WebCamPhotoCamera cam = Open (("gems", 5));
		Pick (cam, "selfie_more_item(Clone)");
		// More appends the server's pictures, named with .png, and hides the More item.
		Assert.Equal (new[] { "selfie_1", "selfie_2", "selfie_3", "selfie_more_item(Clone)", "selfie_1.png", "selfie_2.png", "selfie_3.png" }, Items (cam));
		Assert.False (cam.scrollContent.Find ("selfie_more_item(Clone)").gameObject.activeSelf);
		Assert.False (cam.psnui.gameObject.activeSelf);

		Pick (cam, "selfie_2.png");
		Assert.Equal (0, PlayerPrefsM.gems);
		Assert.True (cam.takePhotoPanel.activeSelf);
		Assert.Equal (new Vector2 (16, 16), cam.selfieImage.rectTransform.sizeDelta);
		// The server's call list is read under its lock. Buying the full picture requested
		// selfies/orig/selfie_2.png.
		lock (Stubs.Server.GameServer.Lock)
			Assert.Contains ("selfies/orig/selfie_2.png", Stubs.Server.GameServer.calls);
		Assert.Equal (0, Debug.errorCount);
	}
}
