using UnityEngine;
using Xunit;

public class ComponentTests
{
	static bool Active (string path) => GameObject.Find (path) != null;

	// A one-finger swipe through Input; returns Control's reading on the frame of the release.
	static Control.SWIPES Swipe (Vector2 from, Vector2 to, GameObject over = null)
	{
		Input.SetTouch (true, from);
		EngineHost.Run (0.1f);
		Input.target = over;
		Input.SetTouch (true, to);
		EngineHost.Frame ();
		Input.SetTouch (false, to);
		for (int i = 0; i < 5 && !Control.touch_rel; i++)
			EngineHost.Frame ();
		Input.target = null;
		return Control.swipe;
	}

	[Fact]
	public void MenuAndDistrictRunTheirSceneComponents ()
	{
		TestWorld.Boot (("hearts", 1), ("tutorial_finished", 1), ("gems", 3));
		Application.internetReachability = NetworkReachability.NotReachable;
		// The menu: the background scrolls, the figure runs right, swipes open and close the map.
		Transform runner = Host.Find ("running_figure").transform;
		float x = runner.position.x;
		EngineHost.Run (0.5f);
		Assert.Equal (x + 4, runner.position.x, 2);
		Assert.True (Host.Find ("background").GetComponent<Renderer> ().material.mainTextureOffset.x > 0);
		Swipe (new Vector2 (1500, 500), new Vector2 (300, 500));
		EngineHost.Run (0.5f);
		Assert.True (Active ("map") && !Active ("main_menu"));
		Swipe (new Vector2 (300, 500), new Vector2 (1500, 500));
		EngineHost.Run (0.5f);
		Assert.True (Active ("main_menu") && !Active ("map"));

		// A district: the HUD camera sized for 16:9, the pause button in the top-right corner,
		// the distance indicator at the top, the player's sprites on their layer, clouds following.
		PlayerPrefs.SetString ("character", "dog");
		Host.Tap ("main_menu/btn_play");
		EngineHost.Run (4f);
		Host.Tap ("GUICamera/lets_run/btn_run");
		EngineHost.Run (2f);
		Camera gui = Host.Find ("GUICamera").GetComponent<Camera> ();
		Assert.Equal (AspectRatioObject.AR_169, ChallengeManager.Instance.ar);
		Assert.Equal (5f, gui.orthographicSize);
		Vector3 corner = gui.ViewportToWorldPoint (Vector3.one);
		Assert.Equal (new Vector2 (corner.x - 1, corner.y - 1), (Vector2)Hud.Instance.btn_pause.transform.position);
		Assert.Equal (corner.y - 1.5f, Hud.Instance.distance_to_finish_go.transform.position.y, 4);
		Assert.Equal ("Player", Player.Instance.gfx_model.GetComponent<Renderer> ().sortingLayerName);
		Assert.True (Host.Find ("sky_clouds").transform.position.x > 10);

		// The result window's mission panel shows the chosen hero; the shared popup closes.
		Hud.Instance.EndRun ();
		EngineHost.Run (1f);
		Assert.False (TestWorld.Find<RandomAnimPlayer> ("GUICamera/game_result/missions/HeroRanked/hero_dog").playBrakeAnim);
		Hud.Instance.pop_facebookshared.SetActive (true);
		Host.Tap ("GUICamera/pop_facebookshared/btn_back");
		Assert.False (Hud.Instance.pop_facebookshared.activeSelf);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void AspectRatioPicksTheNearestRatio ()
	{
		EngineHost.Reset ();
		foreach (var (w, h, ar) in new[] { (1024, 768, AspectRatioObject.AR_43), (960, 640, AspectRatioObject.AR_32),
			(1280, 800, AspectRatioObject.AR_1610), (2560, 1440, AspectRatioObject.AR_169), (1520, 900, AspectRatioObject.AR_1610) }) {
			Screen.width = w;
			Screen.height = h;
			Assert.Equal (ar, AspectRatioObject.CalculateAspect ());
		}
		// In local mode the local start position is scaled (16:10 here), whatever the parent's place.
		AspectRatioObject o = new GameObject ("piece").AddComponent<AspectRatioObject> ();
		Transform parent = new GameObject ("parent").transform;
		parent.position = new Vector3 (10, 0, 0);
		o.transform.SetParent (parent, false);
		o.transform.localPosition = new Vector3 (1, 2, 0);
		o.transform_local = true;
		o.pos_scale_16_10 = new Vector3 (2, 1, 1);
		EngineHost.Frame ();
		Assert.Equal (new Vector3 (2, 2, 0), o.transform.localPosition);
		EngineHost.Reset ();
	}

	[Fact]
	public void AlignerPinsToTheCameraEdges ()
	{
		EngineHost.Reset ();
		Camera cam = new GameObject ("cam").AddComponent<Camera> ();
		cam.transform.position = new Vector3 (10, 100, -10);
		Aligner a = new GameObject ("piece").AddComponent<Aligner> ();
		a.align_camera = cam;
		a.offsetH = 1;
		a.offsetV = 2;
		a.transform.position = new Vector3 (3, 4, 5);
		float half = 5f * 16f / 9f;
		Vector3 Align (Aligner.ALIGNS_H hz, Aligner.ALIGNS_V vt)
		{
			a.horizontal_align = hz;
			a.vertical_align = vt;
			EngineHost.Frame ();
			return a.transform.position;
		}
		Assert.Equal (new Vector3 (3, 4, 5), Align (Aligner.ALIGNS_H.NONE, Aligner.ALIGNS_V.NONE));
		Assert.True (new Vector3 (10 - half + 1, 97, 5) == Align (Aligner.ALIGNS_H.LEFT, Aligner.ALIGNS_V.BOTTOM));
		Assert.True (new Vector3 (10 + half - 1, 103, 5) == Align (Aligner.ALIGNS_H.RIGHT, Aligner.ALIGNS_V.TOP));
		Assert.True (new Vector3 (10 - half + 1, 103, 5) == Align (Aligner.ALIGNS_H.LEFT, Aligner.ALIGNS_V.NONE));
	}

	[Fact]
	public void GUIHRectanglesOnA960WideScreen ()
	{
		EngineHost.Reset ();
		Screen.width = 960;
		Screen.height = 540;
		Assert.Equal (0.5f, GUIH.getScale ());
		Assert.Equal (new Rect (50, 50, 100, 25), GUIH.getRectR (100, 100, 200, 50));
		// Aligned rectangles are in 1920x1080 reference units.
		Assert.Equal (new Rect (10, 20, 200, 50), GUIH.ARect (10, 20, 200, 50, GUIH.ALIGN_LEFT | GUIH.ALIGN_TOP));
		Assert.Equal (new Rect (1710, 1010, 200, 50), GUIH.ARect (10, 20, 200, 50, GUIH.ALIGN_RIGHT | GUIH.ALIGN_BOTTOM));
		Assert.Equal (new Rect (870, 535, 200, 50), GUIH.ARect (10, 20, 200, 50, GUIH.ALIGN_CENTER));
		GUIH.DrawCenterBg (new Texture2D (400, 200));
		Assert.Equal ((760f, 440f, 1160f, 640f), (GUIH.frame.xMin, GUIH.frame.yMin, GUIH.frame.xMax, GUIH.frame.yMax));
		// Zoom 2 around the screen's centre.
		GUIH.CreateZoomMatrix (2);
		Assert.Equal ((-480f, -270f, 1f), (GUI.matrix.m03, GUI.matrix.m13, GUI.matrix.m00));
		EngineHost.Reset ();
	}

	[Fact]
	public void FramedPanelLaysNinePiecesForA4x3Frame ()
	{
		TestWorld.Boot ();
		Host.Tap ("main_menu/btn_openoptions");
		// The options panel's scale 13x9 becomes a 4x3 frame; the panel itself goes back to 1.
		Assert.Equal (Vector3.one, Host.Find ("options/frame").transform.localScale);
		FrameTexture ft = TestWorld.Find<FrameTexture> ("options/frame/frame");
		Assert.Equal (new Vector3 (4, 3, 1), ft.transform.localScale);
		Assert.Equal (new Vector3 (4, 3, 1), TestWorld.Find<FrameTexture> ("options/frame/frame_mask").transform.localScale);
		Assert.Equal (9, TestWorld.Find<Renderer> ("options/frame/bg").sortingOrder);
		// Per piece: centre and size in world units of the frame, and the texture cell (column, row).
		float[,] layout = {
			{ -2, -1.5f, 1, 1, 0, 0 }, { 2, -1.5f, 1, 1, 2, 0 }, { -2, 1.5f, 1, 1, 0, 2 }, { 2, 1.5f, 1, 1, 2, 2 },
			{ 0, -1.5f, 3, 1, 1, 0 }, { 0, 1.5f, 3, 1, 1, 2 }, { -2, 0, 1, 2, 0, 1 }, { 2, 0, 1, 2, 2, 1 }, { 0, 0, 3, 2, 1, 1 } };
		for (int i = 0; i < 9; i++) {
			Transform p = ft.transform.GetChild (i);
			Material m = p.GetComponent<Renderer> ().sharedMaterial;
			Assert.True (new Vector2 (layout [i, 0], layout [i, 1]) == new Vector2 (p.localPosition.x * 4, p.localPosition.y * 3), "piece " + i);
			Assert.True (new Vector2 (layout [i, 2], layout [i, 3]) == new Vector2 (p.localScale.x * 4, p.localScale.y * 3), "piece " + i);
			Assert.Equal (layout [i, 4] / 3, m.mainTextureOffset.x, 3);
			Assert.Equal (layout [i, 5] / 3, m.mainTextureOffset.y, 3);
			Assert.Same (ft.tex, m.mainTexture);
			Assert.Equal (10, p.GetComponent<Renderer> ().sortingOrder);
		}
		// Pieces past the ninth, or past the third in the three-part mode, collapse to nothing.
		new GameObject ("extra").AddComponent<MeshRenderer> ().transform.SetParent (ft.transform, false);
		ft.Rebuild ();
		Assert.Equal (Vector3.zero, ft.transform.GetChild (9).localScale);
		ft.only_horizontal = true;
		ft.Rebuild ();
		Assert.Equal (Vector3.zero, ft.transform.GetChild (3).localScale);
		Assert.True (new Vector3 (0.25f, 1f / 3, 1) == ft.transform.GetChild (0).localScale);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void ControlReadsSwipeDirections ()
	{
		TestWorld.Boot ();
		Assert.Equal (Control.SWIPES.UP_2_DOWN, Swipe (new Vector2 (900, 900), new Vector2 (900, 200)));
		Assert.Equal (Control.SWIPES.DOWN_2_UP, Swipe (new Vector2 (900, 200), new Vector2 (950, 900)));
		Assert.Equal (Control.SWIPES.LEFT_2_RIGHT, Swipe (new Vector2 (300, 500), new Vector2 (1500, 550)));
		Assert.Equal (Control.SWIPES.RIGHT_2_LEFT, Swipe (new Vector2 (1500, 500), new Vector2 (300, 500)));
		// Short, or over 20% on both axes: no swipe.
		Assert.Equal (Control.SWIPES.NOTHING, Swipe (new Vector2 (900, 500), new Vector2 (1100, 500)));
		Assert.Equal (Control.SWIPES.NOTHING, Swipe (new Vector2 (300, 100), new Vector2 (1500, 1000)));
		EngineHost.Frame ();
		Assert.Equal (Control.SWIPES.NOTHING, Control.swipe);
		// The map is open; its back button, set to take any swipe, fires on an upward one over it.
		TestWorld.Find<MenuButton> ("map/btn_back").swipe_activate = Control.SWIPES.EVERYTHING;
		Swipe (new Vector2 (900, 200), new Vector2 (900, 900), Host.Find ("map/btn_back"));
		EngineHost.Run (0.5f);
		Assert.True (Active ("main_menu") && !Active ("map"));
	}

	[Fact]
	public void MusicFollowsTheMusicSetting ()
	{
		TestWorld.Boot (("music", 0));
		AudioSource src = TestWorld.Find<AudioSource> ("menu_managers/music");
		MusicController mc = MusicController.Instance;
		Assert.False (src.isPlaying);
		// A new piece waits while music is off, and starts once it is on.
		AudioClip won = new AudioClip { name = "won" };
		mc.PlayMusic (won);
		EngineHost.Frame ();
		Assert.Same (won, src.clip);
		Assert.False (src.isPlaying);
		PlayerPrefsM.music = 1;
		EngineHost.Frame ();
		Assert.True (src.isPlaying);
		// Paused music stays silent until continued.
		mc.PauseMusic ();
		EngineHost.Run (0.2f);
		Assert.False (src.isPlaying);
		mc.ContinueMusic ();
		EngineHost.Frame ();
		Assert.True (src.isPlaying);
	}

	[Fact]
	public void ToggleButtonsAndRadioFriends ()
	{
		TestWorld.Boot (("sound", 0));
		Host.Tap ("main_menu/btn_openoptions");
		MenuButton sound = TestWorld.Find<MenuButton> ("options/btn_sound");
		MenuButton music = TestWorld.Find<MenuButton> ("options/btn_music");
		sound.ArrowTogglemode = music.ArrowTogglemode = MenuButton.ToggleMode.RadioToggle;
		sound.ArrowFriends = new[] { music };
		music.ArrowFriends = new[] { sound };

		// Pressing one sets it and clears its friends; pressing the set one again changes nothing.
		Host.Tap ("options/btn_sound");
		Assert.Equal ((1, 0), (PlayerPrefs.GetInt ("sound"), PlayerPrefs.GetInt ("music")));
		Assert.True (Active ("options/btn_sound/on") && !Active ("options/btn_music/on"));
		Assert.True (music.GetComponent<Renderer> ().enabled && !sound.GetComponent<Renderer> ().enabled);
		Host.Tap ("options/btn_sound");
		Assert.Equal ((1, 0), (PlayerPrefsM.sound, PlayerPrefsM.music));
		Host.Tap ("options/btn_music");
		Assert.Equal ((0, 1), (PlayerPrefsM.sound, PlayerPrefsM.music));

		// A flipped toggle shows its "on" child while the value is off.
		sound.FlippedToggleMode = true;
		EngineHost.Frame ();
		Assert.True (Active ("options/btn_sound/on") && Active ("options/btn_music/on"));

		// A button disabled for a while shows its normal face again once enabled.
		MenuButton back = TestWorld.Find<MenuButton> ("options/btn_back");
		FrameTexture face = TestWorld.Find<FrameTexture> ("options/btn_back/face");
		back.texDisabled = new Texture2D (12, 12);
		back.disabled = true;
		EngineHost.Frame ();
		Assert.Same (back.texDisabled, face.tex);
		back.disabled = false;
		EngineHost.Frame ();
		Assert.Same (back.texNormal, face.tex);
		Assert.Equal (0, Debug.errorCount);
	}
}
