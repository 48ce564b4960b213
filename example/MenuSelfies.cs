// The menu scene's selfie prefab, copied by MenuMain.ShowSelfies / CameraPermission: the camera
// screen with the picture list, the posing, greeting and saving panels, and the list item prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The selfie prefab: WebCamPhotoCamera with every object it reads.</summary>
	static GameObject MenuSelfies ()
	{
		GameObject sm = Prefab ("selfies_manager");
		sm.AddComponent<DeviceOrientationChange> ();
		WebCamPhotoCamera cam = Obj<WebCamPhotoCamera> ("SelfieMainCamera", sm.transform);
		cam.selfies_manager = sm;
		cam.rawImage = Obj<Renderer> ("camera_image", sm.transform);
		Transform ui = Ui<Canvas> ("canvas", sm.transform).transform;

		// The picture list; its items are prefabs of their own.
		cam.scrollRect = Ui<ScrollRect> ("scroll_panel", ui);
		cam.scrollPanel = cam.scrollRect.gameObject;
		cam.scrollRect.content = Ui<RectTransform> ("content", cam.scrollRect.transform);
		cam.scrollContent = cam.scrollRect.content;
		cam.scrollItem = SelfieItem ("selfie_item");
		cam.scrollMoreItem = SelfieItem ("selfie_more_item");
		UiText ("text", cam.scrollMoreItem.transform, "More pictures");

		// The chosen picture to pose with, moved and turned by DragListener's buttons.
		cam.selfieImage = Ui<Image> ("selfie_image", ui, false);
		DragListener drag = cam.selfieImage.gameObject.AddComponent<DragListener> ();
		cam.takePhotoPanel = Ui ("take_photo_panel", ui, false);
		Transform tp = cam.takePhotoPanel.transform;
		cam.take_photo_button = UiButton ("btn_take_photo", tp, cam, "TakePhoto");
		cam.take_photo_text = UiText ("text", cam.take_photo_button.transform, "Take photo");
		foreach (string m in new[] { "ZoomIn", "ZoomOut", "RotateLeft", "RotateRight" })
			UiButton ("btn_" + m.ToLower (), tp, drag, m);
		cam.switchButton = UiButton ("btn_switch", ui, cam, "SwitchCamera").gameObject;

		// The photo taken, and the greeting written over it.
		cam.selfiePhotoContainer = Ui<Image> ("selfie_photo", ui, false);
		cam.greetingsTextOnSelfie = UiText ("greetings", ui, "", false);
		GameObject ag = Ui ("apply_greetings_panel", ui, false);
		cam.applyGreetingsPanel = ag;
		cam.freeGreetingsText = UiText ("free_text", ag.transform, "Free", false).gameObject;
		cam.buyGreetingsText = UiText ("buy_text", ag.transform, "Add your greeting for").gameObject;
		cam.gemGreetingsText = UiText ("gem_text", ag.transform, "2").gameObject;
		InputField input = Ui<InputField> ("input_greetings", ag.transform);
		cam.inputGreetingsText = input.textComponent = UiText ("text", input.transform, "");
		cam.greetingsTextEmpty = UiText ("greetings_empty", ag.transform, "Write your greeting first", false).gameObject;
		UiText ("text", UiButton ("btn_apply", ag.transform, cam, "ApplyGreetings").transform, "Apply");
		cam.saveSelfieWithGreetingsPanel = Ui ("save_panel", ui, false);
		cam.saveSelfieWithGreetingsButton = UiButton ("btn_save", cam.saveSelfieWithGreetingsPanel.transform, cam, "TakePhoto").gameObject;
		UiText ("text", cam.saveSelfieWithGreetingsButton.transform, "Save");

		cam.noGemsPanel = Ui ("no_gems_panel", ui, false);
		UiText ("text", cam.noGemsPanel.transform, "Not enough gems");
		Button noGemsClose = UiButton ("btn_close", cam.noGemsPanel.transform, cam.noGemsPanel, "SetActive", false);

		cam.backButton = UiButton ("btn_back", ui, cam, "BackToMainMenu").gameObject;
		cam.closeButton = UiButton ("btn_close", ui, cam, "CloseSM").gameObject;
		// A photo hides back and close (hideBeforeScreenshot) until a greeting is applied: with too
		// few gems for it, closing the no-gems panel shows them again.
		noGemsClose.onClick.AddPersistentListener (cam.backButton, "SetActive", true);
		noGemsClose.onClick.AddPersistentListener (cam.closeButton, "SetActive", true);
		cam.shareBtnGO = UiButton ("btn_share", ui, cam, "FacebookShare", null, false).gameObject;
		cam.shareImgGO = Ui<Image> ("sharing", ui, false).gameObject;
		cam.hideBeforeScreenshot = new[] { cam.backButton, cam.closeButton };

		cam.psnui = Ui<PopupStatusNewUI> ("popup_status", ui, false);
		cam.psnui.statusText = UiText ("text", cam.psnui.transform, "");
		cam.psnui.closeButton = UiButton ("btn_close", cam.psnui.transform, cam.psnui, "Close").gameObject;
		cam.labelsToLocalize = new[] { cam.take_photo_text, cam.buyGreetingsText.GetComponent<Text> (),
			cam.greetingsTextEmpty.GetComponent<Text> () };
		return sm;
	}

	/// <summary>A list entry: its button, thumbnail and bought mark.</summary>
	static GameObject SelfieItem (string name)
	{
		GameObject go = Prefab (name);
		go.AddComponent<RectTransform> ();
		MorePhotoItem item = go.AddComponent<MorePhotoItem> ();
		item.morePhotoButton = go.AddComponent<Button> ();
		item.morePhotoImage = Ui<Image> ("image", go.transform);
		item.isBoughtPicture = Ui<Image> ("bought", go.transform, false).gameObject;
		return go;
	}

	/// <summary>A UI object: a RectTransform first.</summary>
	static GameObject Ui (string name, Transform parent, bool active = true)
	{
		GameObject go = Obj (name, parent, active);
		go.AddComponent<RectTransform> ();
		return go;
	}

	static T Ui<T> (string name, Transform parent, bool active = true) where T : Component
	{
		GameObject go = Ui (name, parent, active);
		return go.GetComponent<T> () ?? go.AddComponent<T> ();
	}

	static Text UiText (string name, Transform parent, string text, bool active = true)
	{
		Text t = Ui<Text> (name, parent, active);
		t.text = text;
		return t;
	}

	/// <summary>A UI button whose click calls target's method (with argument, if given), as the scene keeps it.</summary>
	static Button UiButton (string name, Transform parent, Object target, string method, object argument = null, bool active = true)
	{
		Button b = Ui<Button> (name, parent, active);
		b.gameObject.AddComponent<Image> ();
		b.onClick.AddPersistentListener (target, method, argument);
		return b;
	}
}
