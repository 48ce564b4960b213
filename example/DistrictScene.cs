// The district scenes (build indexes 3..7): the managers, the following camera with its background
// strips, the player with every child and reference it reads, and the HUD on the GUI camera.
// Blank placeholders stand for art and sound.
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Shared placeholder sprite used by Spr, Strip, the prefab builders and the sprite arrays;
	/// BuildDistrict assigns it first, so a helper called before that would give its renderer no
	/// sprite.
	/// </summary>
	static Sprite blank;

	/// <summary>
	/// Builds one district scene, and district only picks the music clip name. The order matters:
	/// the GUI camera exists before Control and the buttons take it, the player exists before
	/// BuildLevel gives the pet its target and BuildHud wires the booster buttons to it, and the
	/// Hud component exists before the HUD builders fill it.
	/// </summary>
	static void BuildDistrict (int district)
	{
		// Reassigned on every build, so the sprites below use the sprite made for this scene.
		blank = BlankSprite ("");

		// Managers: texts, missions, challenges, game flow, collectibles, music
		Transform managers = Root ("managers").transform;
		// Kept in a local because Autoinit is filled further down, once the GUI camera exists.
		TextManager texts = Obj<TextManager> ("TextManager", managers);
		texts.Default_language = "en";
		Obj<MissionManager> ("MissionManager", managers);
		ChallengeManager challenges = Obj<ChallengeManager> ("ChallengeManager", managers);
		Game game = Obj<Game> ("Game", managers);
		Obj<CollectibleManager> ("CollectibleManager", managers);
		GameObject music = Obj ("music", managers);
		music.AddComponent<AudioSource> ();
		// For district 3 the clip asked for is music_district_3.
		music.AddComponent<MusicController> ().nextAudioClip = Clip ("music_district_" + district);

		// Cameras: the GUI camera first, so Control and the buttons can point at it
		GameObject gui = Root ("GUICamera");
		// The GUI camera sits 100 units above the world camera, which stays at y 0, so the HUD
		// objects it looks at are kept apart from the level.
		gui.transform.position = new Vector3 (0, 100, -10);
		Camera guiCam = gui.AddComponent<Camera> ();
		guiCam.orthographic = true;
		// The HUD keeps its width on every screen ratio.
		AspectRatioCamera arc = gui.AddComponent<AspectRatioCamera> ();
		// Each size times its aspect ratio gives about the same half-width: 6.667 × 4/3, 5.926 ×
		// 3/2, 5.556 × 16/10 and 5 × 16/9 all come to about 8.89 units.
		arc.fov_osize_4_3 = 6.667f;
		arc.fov_osize_3_2 = 5.926f;
		arc.fov_osize_16_10 = 5.556f;
		arc.fov_osize_16_9 = 5f;
		gui.AddComponent<FPSCounter> ();
		// TextManager localizes the HUD's @key texts when it wakes.
		texts.Autoinit = new Transform[] { gui.transform };
		// The world camera is tagged MainCamera for Camera.main, and it carries the Control input
		// component and, below, the follow camera.
		GameObject cam = Root ("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3 (0, 0, -10);
		cam.AddComponent<Camera> ().orthographic = true;
		cam.AddComponent<AudioSource> ();
		cam.AddComponent<Control> ().iGUICam = guiCam;
		// Adds FollowCamera and builds the background layers as children of this camera.
		BuildFollowCamera (cam);

		// The start platform: its top is the lowest height the jetpack sinks to
		GameObject ground = Root ("ground");
		ground.tag = "Ground";
		// A BoxCollider2D on an object without a sprite starts at 1×1, so after the scale below
		// the ground box is 40 wide and 1 tall, with its top at -4.3: below the player's start at
		// -3.5 and the running line at -3.8.
		ground.transform.position = new Vector3 (0, -4.8f, 0);
		ground.AddComponent<BoxCollider2D> ();
		ground.transform.localScale = new Vector3 (40, 1, 1);

		// Far clouds that keep up with the camera
		GameObject sky = Root ("sky_clouds");
		// z 30 puts the clouds behind the background layers, whose farthest tiles are at z 20.
		sky.transform.position = new Vector3 (0, 3, 30);
		sky.AddComponent<ParticleSystem> ();
		sky.AddComponent<FollowMainCamera> ();

		// The player is built before the level and the HUD because the pet and the shoot buttons
		// refer to it.
		Player player = BuildPlayer ();
		BuildLevel (game, cam.transform, player);
		// The Hud component goes on the GUI camera object, so everything BuildHud parents to
		// hud.transform is seen by that camera.
		Hud hud = gui.AddComponent<Hud> ();
		BuildHud (hud, guiCam, player, challenges);
		BuildDistrictEnd (hud, gui.transform);
		BuildShooting (game, hud);
		// This runs last: it looks up the missions child of hud.game_result_pref, which must be
		// set by then, or the lookup throws a NullReferenceException.
		HeroRanked (hud.game_result_pref.transform.Find ("missions"));
	}

	/// <summary>
	/// Fills the four parallax layers and the billboard. Speed rises from the far bg layer (0.1) to
	/// the near fore layer (1) as z falls from 20 to 10.
	/// </summary>
	static void BuildFollowCamera (GameObject cam)
	{
		FollowCamera fc = cam.AddComponent<FollowCamera> ();
		fc.constraint = new Vector3 (1, 1, 0);
		fc.speed_bg_prefabs = 0.1f;
		fc.speed_back_prefabs = 0.3f;
		fc.speed_mid_prefabs = 0.6f;
		fc.speed_fore_prefabs = 1f;
		// All layers are children of the camera's backgrounds object.
		Transform layers = Obj ("backgrounds", cam.transform).transform;
		fc.bg_prefabs = new Transform[3];
		// Three far tiles at x 0, 27.3 and 54.6, all at z 20.
		for (int i = 0; i < 3; i++)
			fc.bg_prefabs [i] = Spr ("bg_" + i, layers, new Vector3 (i * 27.3f, 0, 20)).transform;
		fc.back_prefab_bgs = Strip ("back", layers, 10.24f, 15);
		fc.mid_prefabs = Strip ("mid", layers, 5.12f, 12);
		fc.fore_prefabs = Strip ("fore", layers, 7.68f, 10);
		// The billboard showing ad prints, between the mid and fore tiles.
		fc.speed_bill_prefabs = 0.8f;
		// z 11 sits between the mid strip at z 12 and the fore strip at z 10, and its speed of 0.8
		// likewise lies between theirs.
		fc.bill_prefabs = Spr ("billboard", layers, new Vector3 (0, 2, 11)).AddComponent<FBRandomPicture> ();
	}

	// A strip of background tiles, left to right, each with a texture switcher.
	static BGsTextureSwitcher[] Strip (string name, Transform parent, float width, float z)
	{
		// There are always four tiles, at x = (i - 1) × width. For the back strip (width 10.24)
		// that gives -10.24, 0, 10.24 and 20.48, so one tile starts left of the camera.
		BGsTextureSwitcher[] tiles = new BGsTextureSwitcher[4];
		for (int i = 0; i < tiles.Length; i++) {
			tiles [i] = Spr (name + "_" + i, parent, new Vector3 ((i - 1) * width, 0, z)).AddComponent<BGsTextureSwitcher> ();
			// Each switcher gets two sprites, both the shared placeholder.
			tiles [i].sprites = new Sprite[] { blank, blank };
		}
		return tiles;
	}

	/// <summary>
	/// Builds the Player at (0, -3.5) with everything it reads: its own components, child objects
	/// for sounds, graphics, vehicles and effects, three weapons, and clips filled by reflection.
	/// Objects created with false start inactive.
	/// </summary>
	static Player BuildPlayer ()
	{
		// The body: collider, rigidbody and sound source that Player reads from itself
		GameObject go = Root ("Player");
		go.tag = "Player";
		go.transform.position = new Vector3 (0, -3.5f, 0);
		Transform t = go.transform;
		// A separate child holds a BoxCollider2D, apart from the PolygonCollider2D on the body
		// itself.
		Obj<BoxCollider2D> ("front_collider", t);
		go.AddComponent<PolygonCollider2D> ();
		go.AddComponent<Rigidbody2D> ();
		go.AddComponent<AudioSource> ();
		Player p = go.AddComponent<Player> ();
		ForceSortLayer sort = go.AddComponent<ForceSortLayer> ();
		sort.sortLayer = "Player";
		sort.changeOrder = false;
		p.object_flysound = Obj ("flysound", t);
		p.object_flysound.AddComponent<AudioSource> ();
		// The slide loop's object starts inactive, unlike the fly sound's.
		p.osfx_slideloop = Obj ("slideloop", t, false);
		p.osfx_slideloop.AddComponent<AudioSource> ();

		// Graphics: the runner, the vehicles (one per control type) and the effects around them
		p.gfx_model = Spr ("gfx", t, Vector3.zero);
		p.gfx_model.AddComponent<Animator> ();
		Transform vehicles = Obj ("vehicles", t).transform;
		// One ControlType per vehicle, each with an inactive model under vehicles.
		p.ctrl_Jetpack = Vehicle ("jetpack", vehicles);
		p.ctrl_Stealth = Vehicle ("stealth", vehicles);
		p.ctrl_UFO = Vehicle ("ufo", vehicles);
		p.ctrl_Heli = Vehicle ("heli", vehicles);
		p.ctrl_Rocket = Vehicle ("rocket", vehicles);
		// Robot shares the rocket's ControlType: both fields point to the same object, so a change
		// through one is seen through the other.
		p.ctrl_Robot = p.ctrl_Rocket;
		// Only the runner's own renderer is listed among the stealth items.
		p.stealth_items = new SpriteRenderer[] { p.gfx_model.GetComponent<SpriteRenderer> () };
		// stealth_arrow is a private serialized field: set it as the scene loader would
		typeof (Player).GetField ("stealth_arrow", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue (p, Spr ("stealth_arrow", t, Vector3.zero, false).transform);
		// The shields, magnet effect, helmet and weapon all start inactive at the player's origin.
		p.gfx_shield = Spr ("shield", t, Vector3.zero, false);
		p.gfx_supershield = Spr ("supershield", t, Vector3.zero, false);
		p.gfx_shootingshield = Spr ("shootingshield", t, Vector3.zero, false);
		p.gfx_magnet_effect = Spr ("magnet_effect", t, Vector3.zero, false);
		p.helmet = Spr ("helmet", t, Vector3.zero, false);
		p.weapon = Spr ("weapon", t, Vector3.zero, false);
		// The death explosion is an inactive ParticleSystem object and the only entry of the
		// array.
		p.death_explosion_particles = new GameObject[] { Fx ("death_explosion", t, false).gameObject };
		p.effect_giant = Fx ("effect_giant", t);
		p.effect_coins = Fx ("effect_coins", t);
		p.effect_fly = Fx ("effect_fly", t);
		p.effect_run = Fx ("effect_run", t);
		p.effect_jump_single = Fx ("effect_jump_single", t);
		p.effect_land = Fx ("effect_land", t);
		p.effect_slide = Fx ("effect_slide", t);
		p.effect_lost_shield = Fx ("effect_lost_shield", t);
		p.effect_lost_supershield = Fx ("effect_lost_supershield", t);
		p.effect_lost_shootshield = Fx ("effect_lost_shootshield", t);

		// Shooting stage: launcher, three weapons (bullet prefab, fire rate, sound, muzzle effect)
		p.launcherpos = new Transform[] { Obj ("launcher", t).transform };
		// The single launch point sits 1 unit ahead of the player and 0.2 up.
		p.launcherpos [0].localPosition = new Vector3 (1, 0.2f, 0);
		// These three arrays are indexed by weapon, 0 to 2, matching the three entries of
		// RateOfFire and one_time_sfx below.
		p.prefab_bullets = new GameObject[3];
		p.fireeffect = new GameObject[3];
		p.sfx_fire = new AudioClip[3];
		for (int i = 0; i < 3; i++) {
			// Weapon i fires the prefab bullet_i (a trigger BoxCollider2D, a Rigidbody2D and a
			// Bullet), with fire_i as its muzzle effect and sfx_fire_i as its sound.
			p.prefab_bullets [i] = Prefab ("bullet_" + i);
			p.prefab_bullets [i].AddComponent<SpriteRenderer> ().sprite = blank;
			p.prefab_bullets [i].AddComponent<BoxCollider2D> ().isTrigger = true;
			p.prefab_bullets [i].AddComponent<Rigidbody2D> ();
			p.prefab_bullets [i].AddComponent<Bullet> ();
			p.fireeffect [i] = Fx ("fire_" + i, t, false).gameObject;
			p.sfx_fire [i] = Clip ("sfx_fire_" + i);
		}
		// Weapon 0 has the lowest value (0.15) and weapon 2 the highest (0.3); only weapon 2 is
		// marked true in one_time_sfx.
		p.RateOfFire = new float[] { 0.15f, 0.25f, 0.3f };
		p.one_time_sfx = new bool[] { false, false, true };
		p.jump_single = 12;
		p.jump_enemy = 10;

		// Animation clips (anm_<animator state>) and sounds
		foreach (FieldInfo f in typeof (Player).GetFields ())
			if (f.FieldType == typeof (AudioClip))
				f.SetValue (p, Clip (f.Name));
			else if (f.FieldType == typeof (AnimationClip))
				f.SetValue (p, new AnimationClip { name = f.Name.Substring ("anm_".Length) });
		// The loop above gives each public field whose type is exactly AudioClip the clip of the
		// same name, and each AnimationClip field an empty clip named after the field minus its
		// first four characters, so anm_run becomes run. Array fields fail that exact-type test,
		// so these two are set here, as sfx_fire was earlier.
		p.sfx_say_good = new AudioClip[] { Clip ("sfx_say_good") };
		p.sfx_say_dead = new AudioClip[] { Clip ("sfx_say_dead") };
		return p;
	}

	// A vehicle model (inactive until chosen) with its propulsor and launch effects.
	static Player.ControlType Vehicle (string name, Transform parent)
	{
		// The model is inactive, so its propulsor and launch effects, though active themselves,
		// show only once the model is activated.
		GameObject model = Spr (name, parent, Vector3.zero, false);
		model.AddComponent<Animator> ();
		Player.ControlType c = new Player.ControlType ();
		c.gfx_model = model;
		c.effect_propulsors = new ParticleSystem[] { Fx ("propulsor", model.transform) };
		c.effect_launchpropulsors = new ParticleSystem[] { Fx ("launch_propulsor", model.transform) };
		return c;
	}

	/// <summary>
	/// Fills the Hud and the ChallengeManager: counters, buttons, popups, shops, the pause menu and
	/// the challenge panels, then hands on to BuildRunHud. The shop and letsRun are made before the
	/// popups that take them, and popup_gold before the minishops.
	/// </summary>
	static void BuildHud (Hud hud, Camera guiCam, Player player, ChallengeManager cm)
	{
		Transform h = hud.transform;
		// Counters and indicators
		hud.btn_pause = Button ("btn_pause", h, hud.gameObject, "Pause").gameObject;
		// Aligner ties the pause button to the GUI camera's top-right corner, with offsets of 1 on
		// both axes.
		Aligner corner = hud.btn_pause.AddComponent<Aligner> ();
		corner.align_camera = guiCam;
		corner.horizontal_align = Aligner.ALIGNS_H.RIGHT;
		corner.vertical_align = Aligner.ALIGNS_V.TOP;
		corner.offsetH = corner.offsetV = 1;
		// The distance panel starts inactive, and its text is made as a child so it shows and
		// hides with the panel.
		hud.distance_to_finish_go = Obj ("distance_to_finish", h, false);
		AspectRatioObject top = hud.distance_to_finish_go.AddComponent<AspectRatioObject> ();
		top.align_camera = guiCam;
		top.vertical_align = AspectRatioObject.ALIGNS_V.TOP;
		// AspectRatioObject keeps the panel aligned to the top of the GUI camera, with offsetV
		// 1.5.
		top.offsetV = 1.5f;
		hud.txt_to_finish = Text ("txt_distance", hud.distance_to_finish_go.transform);
		hud.shoots = Text ("shoots", h, "0");
		hud.buy_shoots_icon = Spr ("buy_shoots_icon", h, Vector3.zero, false);

		// Controls: jetpack on Space (right) and Up (left), boosters shoot through the player
		Transform controls = Obj ("controls", h).transform;
		controls.gameObject.AddComponent<AudioSource> ();
		// Smaller controls on narrower screens
		AspectRatioObject cs = controls.gameObject.AddComponent<AspectRatioObject> ();
		// The scales are 0.75 for 4:3, 0.85 for 3:2 and 0.9 for 16:10; no 16:9 value is set here.
		cs.need_scale = true;
		cs.scale_4_3 = 0.75f;
		cs.scale_3_2 = 0.85f;
		cs.scale_16_10 = 0.9f;
		// The two jet buttons and up/down have no target; GButton turns their null function name
		// into an empty string.
		hud.gamebutton_Jet_left = GButton ("jet_left", controls, guiCam, "up", null, null);
		hud.gamebutton_Jet_right = GButton ("jet_right", controls, guiCam, "space", null, null);
		// Both boosters send ShootBooster to the player object, one on each Ctrl key.
		hud.gamebutton_Shoot_Booster_left = GButton ("shoot_left", controls, guiCam, "left ctrl", player.gameObject, "ShootBooster");
		hud.gamebutton_Shoot_Booster_right = GButton ("shoot_right", controls, guiCam, "right ctrl", player.gameObject, "ShootBooster");
		hud.gamebutton_Up = GButton ("up", controls, guiCam, "w", null, null);
		hud.gamebutton_Down = GButton ("down", controls, guiCam, "s", null, null);

		// Tutorial hints, one per step
		hud.tutor_pops = Obj ("tutor_pops", h, false);
		// Eight hint texts, tutorial_text_00 to tutorial_text_07 with keys @tutorial_00 to
		// @tutorial_07, matching the eight TutorialBox checkpoints in BuildLevel.
		for (int i = 0; i < 8; i++)
			Text ("tutorial_text_0" + i, hud.tutor_pops.transform, "@tutorial_0" + i).gameObject.SetActive (false);

		// Popups: status, "let's run" (resumes after a shop), shop, gold and gem popups, reward, shared, connecting
		PopupStatus status = Obj<PopupStatus> ("popup_status", h, false);
		// The status popup gets its text and a close button that targets the popup itself.
		status.statusText = Obj<UnityEngine.UI.Text> ("txt", status.transform);
		status.closeButton = Button ("btn_close", status.transform, status.gameObject, "Close").gameObject;
		// letsRun is stored on the hud and is also passed to the shop and both buy popups.
		GameObject letsRun = Obj ("lets_run", h, false);
		hud.lets_run = letsRun;
		hud.shop = Shop (h, status, letsRun);
		// The gold popup is built before the minishops, which all take it as popup_buy_coins.
		hud.popup_gold = MenuPopup ("popup_gold", h, hud.shop, null, MenuPopupBuy.TYPE.POP_GOLD, letsRun);
		// Only the GameObject of pop_buygem is kept; BuildRunHud gets its MenuPopupBuy back with
		// GetComponent.
		hud.pop_buygem = MenuPopup ("pop_buygem", h, hud.shop, null, MenuPopupBuy.TYPE.POP_GEM, letsRun).gameObject;
		hud.menu_reward = MenuRewardPopup (h);
		hud.pop_facebookshared = Obj ("pop_facebookshared", h, false);
		hud.pop_facebookshared.AddComponent<MenuPopFacebookshared> ();
		Button ("btn_back", hud.pop_facebookshared.transform, hud.pop_facebookshared, "Back");
		hud.pop_conn = Obj ("pop_conn", h, false);
		Text ("txt", hud.pop_conn.transform, "@connecting...");

		// Minishops: each sells its power-up prefab (named PUP_<power-up>)
		hud.minishop_weapon2 = Minishop ("weapon2", h, hud.popup_gold, Collectible.Collectables.SHOOT_POWERUP_WEAPON2);
		hud.minishop_weapon3 = Minishop ("weapon3", h, hud.popup_gold, Collectible.Collectables.SHOOT_POWERUP_WEAPON3);
		hud.minishop_giant = Minishop ("giant", h, hud.popup_gold, Collectible.Collectables.POWERUP_GIANT);
		hud.minishop_magnet = Minishop ("magnet", h, hud.popup_gold, Collectible.Collectables.POWERUP_MAGNET);
		hud.minishop_headstart = Minishop ("headstart", h, hud.popup_gold, Collectible.Collectables.POWERUP_GLIDE);
		hud.minishop_shield = Minishop ("shield", h, hud.popup_gold, Collectible.Collectables.POWERUP_SHIELD);

		// Pause menu: tip, the HUD's shop (its Back returns here), Shop / Continue / Restart / Menu
		GameObject pause = Obj ("pause", h, false);
		hud.pause_menu = pause;
		// Pause gets its tip text and the hud's shop.
		Pause pm = pause.AddComponent<Pause> ();
		pm.txt_tip = Text ("txt_tip", pause.transform);
		pm.shop = hud.shop;
		// One click opens the shop (SetActive true on it) and also hides the pause menu (SetActive
		// false on it), through a second persistent listener on the same button.
		UnityEngine.UI.Button shopButton = UiButton ("btn_shop", pause.transform, hud.shop.gameObject, "SetActive", true);
		shopButton.onClick.AddPersistentListener (pause, "SetActive", false);
		Button ("btn_continue", pause.transform, pause, "Continue");
		Button ("btn_restart", pause.transform, pause, "Restart");
		Button ("btn_menu", pause.transform, pause, "Menu");

		// Challenges: the start popup, the progress panel and the reward popup
		Transform ch = Obj ("challenges", h).transform;
		// Every challenge part starts inactive; inside the start popup the coin sprite is active
		// and the gem and done sprites are not.
		cm.challengePopup = Obj ("challenge_popup", ch, false);
		Transform pop = cm.challengePopup.transform;
		cm.challengeDescriptionFirst = Text ("description_first", pop);
		cm.challengeDescriptionSecond = Text ("description_second", pop);
		cm.challengeReward = Text ("reward", pop);
		cm.challengeCoin = Spr ("coin", pop, Vector3.zero);
		cm.challengeGem = Spr ("gem", pop, Vector3.zero, false);
		cm.challengeDone = Spr ("done", pop, Vector3.zero, false);
		cm.challengeAspect = Obj ("challenge_aspect", ch, false);
		Transform asp = cm.challengeAspect.transform;
		cm.firstChallengeSprite = Spr ("first_sprite", asp, Vector3.zero).GetComponent<SpriteRenderer> ();
		cm.secondChallengeSprite = Spr ("second_sprite", asp, Vector3.zero).GetComponent<SpriteRenderer> ();
		cm.firstChallengeProgress = Text ("first_progress", asp);
		cm.secondChallengeProgress = Text ("second_progress", asp);
		cm.firstChallengeDone = Spr ("first_done", asp, Vector3.zero, false);
		cm.secondChallengeDone = Spr ("second_done", asp, Vector3.zero, false);
		// Five placeholder challenge sprites.
		cm.challengeSprites = new Sprite[] { blank, blank, blank, blank, blank };
		cm.challengeRewardPopup = Obj ("challenge_reward_popup", ch, false);
		Transform rp = cm.challengeRewardPopup.transform;
		cm.challengeRewardCoin = Spr ("coin", rp, Vector3.zero);
		cm.challengeRewardGem = Spr ("gem", rp, Vector3.zero, false);
		cm.challengeRewardToGive = Text ("reward", rp);

		// BuildRunHud relies on lets_run, pop_buygem, menu_reward, shop and popup_gold, all set
		// above.
		BuildRunHud (hud, h, status);
	}

	// The ranked hero beside the rank in the result's mission panel: the chosen figure, idling at random.
	static void HeroRanked (Transform missions)
	{
		// The initializer sits under the given missions transform, at unit local size.
		MenuRankPlayerInitializer r = Obj<MenuRankPlayerInitializer> ("HeroRanked", missions);
		r.localSize = Vector3.one;
		// One prefab per figure: hero_cat, hero_dog and hero_kitten, in this order in
		// prefab_players.
		string[] figures = { "cat", "dog", "kitten" };
		r.prefab_players = new GameObject[figures.Length];
		for (int i = 0; i < figures.Length; i++) {
			GameObject hero = Prefab ("hero_" + figures [i]);
			hero.AddComponent<SpriteRenderer> ().sprite = blank;
			hero.AddComponent<Animator> ();
			// Every hero gets the same two idle animation names.
			hero.AddComponent<RandomAnimPlayer> ().anims = new[] { "idle_look", "idle_wave" };
			r.prefab_players [i] = hero;
		}
	}

	// A minishop popup (inactive) with its buy button and its power-up prefab.
	static GameObject Minishop (string pup, Transform parent, MenuPopupBuy gold, Collectible.Collectables type)
	{
		// The minishop is inactive, with popup_buy_coins set to the gold popup.
		Minishop m = Obj<Minishop> ("minishop_" + pup, parent, false);
		m.popup_buy_coins = gold;
		// For pup weapon2 the prefab is PUP_weapon2: a trigger sprite whose Collectible type is
		// the one passed in.
		m.prefab_pup = Prefab ("PUP_" + pup);
		m.prefab_pup.AddComponent<SpriteRenderer> ().sprite = blank;
		m.prefab_pup.AddComponent<BoxCollider2D> ().isTrigger = true;
		m.prefab_pup.AddComponent<Collectible> ().type = type;
		// The buy button targets the minishop with Buy and the string 500.
		Button ("btn_buy", m.transform, m.gameObject, "Buy", "500");
		// Returns the GameObject, not the Minishop component.
		return m.gameObject;
	}

	// A GameButton on the GUI layer: a sprite, a collider the touch can hit, and a hot key.
	static GameButton GButton (string name, Transform parent, Camera cam, string key, GameObject target, string function)
	{
		GameObject go = Spr (name, parent, Vector3.zero);
		// LayerMask.NameToLayer gives -1 when no layer named GUI is defined in the project.
		go.layer = LayerMask.NameToLayer ("GUI");
		// A 3D BoxCollider, unlike the 2D colliders used for the level.
		go.AddComponent<BoxCollider> ();
		GameButton b = go.AddComponent<GameButton> ();
		b.cam = cam;
		b.normal = blank;
		b.PC_key = key;
		b.targetObject = target;
		// A null function becomes an empty string. The keys are Unity input key names such as
		// space or left ctrl.
		b.targetFunction = function ?? string.Empty;
		return b;
	}

	/// <summary>
	/// Every sprite object gets the shared placeholder sprite; active is passed on to Obj, and
	/// false leaves the object inactive.
	/// </summary>
	static GameObject Spr (string name, Transform parent, Vector3 local, bool active = true)
	{
		GameObject go = Obj (name, parent, active);
		// The position is local to the parent passed in.
		go.transform.localPosition = local;
		go.AddComponent<SpriteRenderer> ().sprite = blank;
		return go;
	}

	static ParticleSystem Fx (string name, Transform parent, bool active = true)
	{
		return Obj<ParticleSystem> (name, parent, active);
	}

	// The level: pieces that Game lays ahead of the player, the save cloud, the flash, the pet.
	static void BuildLevel (Game game, Transform cam, Player player)
	{
		// A single kill effect prefab is shared by every enemy in every piece.
		GameObject kill = Prefab ("kill_effect");
		kill.AddComponent<ParticleSystem> ();

		// Coins on the running line (five of them a group with a bonus), fly coins above, a bacterium
		GameObject coins = Prefab ("piece_coins");
		// The five bronze coins sit under one group child at x 3, 5, 7, 9 and 11, each with
		// group_bonus 10.
		Transform group = Obj ("coin_group", coins.transform).transform;
		for (int i = 0; i < 5; i++)
			Pickup ("coin", group, 3 + i * 2, -3.8f, Collectible.Collectables.COIN_BRONZE).group_bonus = 10;
		// Along the running line at y -3.8, 0.5 above the ground's top, come the silver, gold,
		// gold-hole and extra coins at x 14 to 20; the fly coins sit at y 3.
		Pickup ("coin_silver", coins.transform, 14, -3.8f, Collectible.Collectables.COIN_SILVER);
		Pickup ("coin_gold", coins.transform, 16, -3.8f, Collectible.Collectables.COIN_GOLD);
		Pickup ("coin_gold_hole", coins.transform, 18, -3.8f, Collectible.Collectables.COIN_GOLD_HOLE);
		Pickup ("coin_extra", coins.transform, 20, -3.8f, Collectible.Collectables.COIN_EXTRA);
		Pickup ("fly_silver", coins.transform, 10, 3, Collectible.Collectables.FLY_SILVER_COIN);
		Pickup ("fly_gold", coins.transform, 14, 3, Collectible.Collectables.FLY_GOLD_COIN);
		Pickup ("big_fly_coin", coins.transform, 18, 3, Collectible.Collectables.BIG_FLY_COIN);
		// The bacterium at x 27 closes the coin piece with the shared kill effect, like every Foe.
		Foe ("bacteria", coins.transform, 27, -3.8f, Enemy.Enemies.ENEMY_NORMAL, kill);

		// Power-ups: the magnet on the running line, the others above
		GameObject pups = Prefab ("piece_powerups");
		Pickup ("magnet", pups.transform, 15, -3.8f, Collectible.Collectables.POWERUP_MAGNET);
		Pickup ("shield", pups.transform, 8, 3, Collectible.Collectables.POWERUP_SHIELD);
		Pickup ("supershield", pups.transform, 12, 3, Collectible.Collectables.POWERUP_SUPERSHIELD);
		Pickup ("giant", pups.transform, 20, 3, Collectible.Collectables.POWERUP_GIANT);
		Pickup ("glide", pups.transform, 25, 3, Collectible.Collectables.POWERUP_GLIDE);

		// Enemies: spikes on the running line, a laser, a roof item, a fireball, a breakable wall
		GameObject enemies = Prefab ("piece_enemies");
		Foe ("spikes", enemies.transform, 10, -3.8f, Enemy.Enemies.ENEMY_SPIKES, kill);
		// The laser is given the same enemy type as the spikes and placed at y 2.
		Foe ("laser", enemies.transform, 20, 2, Enemy.Enemies.ENEMY_SPIKES, kill);
		Foe ("roof_item", enemies.transform, 15, 4, Enemy.Enemies.ENEMY_ROOF_ITEM, kill);
		// Only the fireball and the smoking pipes get a marker prefab in fireball_marker.
		Foe ("fireball", enemies.transform, 25, 1, Enemy.Enemies.ENEMY_FIREBALL, kill).fireball_marker = Prefab ("fireball_marker");
		Foe ("breakable", enemies.transform, 28, -1, Enemy.Enemies.ENEMY_BREAKABLE, kill);

		// Objects: a spring over a police car (solid: it stops the player), a floating platform, a
		// bacterium flying along (Moover), a teleport
		GameObject objects = Prefab ("piece_objects");
		Thing ("spring", objects.transform, 3, -3.8f, Objects.Objtypes.SPRING);
		// Foe always makes the collider a trigger, so the police car's collider is made solid
		// again right after.
		Foe ("police_car", objects.transform, 15, -3.8f, Enemy.Enemies.ENEMY_OBSTACLE, kill).GetComponent<BoxCollider2D> ().isTrigger = false;
		Platform ("platform", objects.transform, new Vector3 (12, -1, 0));
		// Moover is given a velocity of -3 on x.
		Foe ("flying_bacteria", objects.transform, 22, 2, Enemy.Enemies.ENEMY_NORMAL, kill).gameObject.AddComponent<Moover> ().velocity = new Vector3 (-3, 0, 0);
		Thing ("teleport", objects.transform, 27, -3.8f, Objects.Objtypes.TELEPORT);

		// Smoking pipes: they slide in around the player and puff gas clouds across
		GameObject tubes = Prefab ("piece_tubes");
		// The pipes enemy holds two tube children, each with a light child, plus three gas-cloud
		// prefabs.
		Enemy pipes = Foe ("smoking_pipes", tubes.transform, 15, 1, Enemy.Enemies.ENEMY_TUBES, kill);
		pipes.left_tube = Spr ("left_tube", pipes.transform, Vector3.zero).transform;
		pipes.right_tube = Spr ("right_tube", pipes.transform, Vector3.zero).transform;
		pipes.tube_lights = new GameObject[] { Spr ("light", pipes.left_tube, Vector3.zero), Spr ("light", pipes.right_tube, Vector3.zero) };
		pipes.fireball_marker = Prefab ("pipes_marker");
		pipes.gas_effects = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			GameObject gas = Prefab ("gas_" + i);
			gas.AddComponent<SpriteRenderer> ().sprite = blank;
			gas.AddComponent<BoxCollider2D> ().isTrigger = true;
			gas.AddComponent<AudioSource> ();
			// Each gas cloud is its own trigger prefab with an Enemy of type GAS_CLOUD and no kill
			// effect.
			gas.AddComponent<Enemy> ().type = Enemy.Enemies.GAS_CLOUD;
			pipes.gas_effects [i] = gas;
		}

		// The five pieces, in this order: coins, power-ups, enemies, objects, tubes.
		game.pieces = new GameObject[] { coins, pups, enemies, objects, tubes };

		// The first run's tutorial: a checkpoint a step, a screen apart, as tall as the play area
		game.tutorial_piece = Prefab ("piece_tutorial");
		// Checkpoints tutorial_00 to tutorial_07 at x 0, 40, …, 280, each a 1×14 trigger.
		for (int i = 0; i < 8; i++) {
			BoxCollider2D box = Obj<BoxCollider2D> ("tutorial_0" + i, game.tutorial_piece.transform);
			box.transform.localPosition = new Vector3 (i * 40, 0, 0);
			box.size = new Vector2 (1, 14);
			box.isTrigger = true;
			box.gameObject.AddComponent<TutorialBox> ();
		}
		// save_cloud is the platform itself, made under a clouds prefab; the prefab itself is not
		// stored.
		game.save_cloud = Platform ("save_cloud", Prefab ("clouds").transform, Vector3.zero);
		// The flash is an inactive child of the world camera, 1 unit ahead of it along z.
		game.flash = Spr ("flash", cam, new Vector3 (0, 0, 1), false);
		game.music_won = Clip ("music_won");
		game.music_lost = Clip ("music_lost");

		// The pet lives under its own pets root, and its target is the player's gfx model, not the
		// Player object.
		Pet pet = Spr ("pet", Root ("pets").transform, Vector3.zero).AddComponent<Pet> ();
		pet.target = player.gfx_model;
		pet.effect_coins = Fx ("effect_coins", pet.transform);
		pet.fun = 1;
	}

	/// <summary>
	/// A trigger sprite at (x, y) with a Collectible of the given type. It returns the Collectible
	/// so callers can set more, as with group_bonus.
	/// </summary>
	static Collectible Pickup (string name, Transform parent, float x, float y, Collectible.Collectables type)
	{
		GameObject go = Spr (name, parent, new Vector3 (x, y, 0));
		go.AddComponent<BoxCollider2D> ().isTrigger = true;
		Collectible c = go.AddComponent<Collectible> ();
		c.type = type;
		return c;
	}

	/// <summary>
	/// Like Pickup but with an AudioSource and an Enemy whose kill_effect is the shared prefab; the
	/// collider is always a trigger here.
	/// </summary>
	static Enemy Foe (string name, Transform parent, float x, float y, Enemy.Enemies type, GameObject kill)
	{
		GameObject go = Spr (name, parent, new Vector3 (x, y, 0));
		go.AddComponent<BoxCollider2D> ().isTrigger = true;
		go.AddComponent<AudioSource> ();
		Enemy e = go.AddComponent<Enemy> ();
		e.type = type;
		e.kill_effect = kill;
		return e;
	}

	/// <summary>
	/// Built the same way as Foe, but with an Objects component and nothing returned.
	/// </summary>
	static void Thing (string name, Transform parent, float x, float y, Objects.Objtypes type)
	{
		GameObject go = Spr (name, parent, new Vector3 (x, y, 0));
		go.AddComponent<BoxCollider2D> ().isTrigger = true;
		go.AddComponent<AudioSource> ();
		go.AddComponent<Objects> ().type = type;
	}

	// A floating platform: its collider, then its picture as the first child, its disappear effect.
	static GameObject Platform (string name, Transform parent, Vector3 local)
	{
		GameObject go = Obj (name, parent);
		go.transform.localPosition = local;
		// A 4 × 0.5 box; the platform object has no SpriteRenderer of its own, only the gfx child.
		go.AddComponent<BoxCollider2D> ().size = new Vector2 (4, 0.5f);
		go.AddComponent<AudioSource> ();
		Spr ("gfx", go.transform, Vector3.zero);
		FloatingPlatform fp = go.AddComponent<FloatingPlatform> ();
		fp.disappear_timer = 3;
		fp.disappear_destroy = Fx ("disappear_effect", go.transform);
		fp.sfx_disappear = Clip ("sfx_disappear");
		return go;
	}

	// The HUD's run part: counters, the run-start panel with the screens it opens, notices, the gives-gems popup.
	static void BuildRunHud (Hud hud, Transform h, PopupStatus status)
	{
		// The score and distance counters start at 0.
		hud.txt_score = Text ("txt_score", h, "0");
		hud.txt_distance = Text ("txt_meters", h, "0");

		// The run panel's four buttons all target the hud GameObject.
		Transform lr = hud.lets_run.transform;
		Button ("btn_run", lr, hud.gameObject, "LetsRun");
		Button ("btn_luckywheel", lr, hud.gameObject, "OpenLuckyWheel");
		Button ("btn_pizza", lr, hud.gameObject, "OpenPizzaScratchers");
		Button ("btn_starring_you", lr, hud.gameObject, "OpenStarringYou");

		// The gem popup's MenuPopupBuy, recovered from the GameObject stored in BuildHud.
		MenuPopupBuy popGem = hud.pop_buygem.GetComponent<MenuPopupBuy> ();
		hud.luckywheel = Spinner ("luckywheel", h, popGem, hud.menu_reward, hud.shop, status).gameObject;
		hud.starring_you = ShopAds (h, hud.shop, popGem, status, hud.pop_conn, blank, "user_pic").gameObject;

		// Pizza scratchers: five cards, each a pizza to open over its present
		GameObject pizza = Prefab ("pizza_scratchers");
		// The scratcher screen is a prefab, stored on the hud as pizza_scratchers_pref.
		MenuPizzaScratchers ps = pizza.AddComponent<MenuPizzaScratchers> ();
		hud.pizza_scratchers_pref = pizza;
		ps.shop = hud.shop;
		ps.popup_buy_coins = hud.popup_gold;
		// Three arrays of five, one entry per card.
		ps.pizzasButtons = new MenuButton[5];
		ps.pizzas = new SpriteRenderer[5];
		ps.presents = new SpriteRenderer[5];
		for (int i = 0; i < 5; i++) {
			Transform c = Obj ("card_" + (i + 1), pizza.transform).transform;
			ps.presents [i] = Spr ("present", c, Vector3.zero).GetComponent<SpriteRenderer> ();
			// Card i's button targets the prefab with OpenPizza and its number as a string, 1 to
			// 5; its renderer is the pizza picture laid over the present.
			ps.pizzasButtons [i] = Button ("pizza", c, pizza, "OpenPizza", (i + 1).ToString ());
			ps.pizzas [i] = ps.pizzasButtons [i].gameObject.AddComponent<SpriteRenderer> ();
			ps.pizzas [i].sprite = blank;
		}
		// Six named prize sprites, in this order.
		string[] prizes = { "headstart", "magnet", "shield", "super_shield", "second_chance", "lucky_charm" };
		ps.prizes = new Sprite[prizes.Length];
		for (int i = 0; i < prizes.Length; i++)
			ps.prizes [i] = BlankSprite (prizes [i]);
		ps.gemSprite = BlankSprite ("gem");
		ps.wonText = Text ("won", pizza.transform);
		ps.wonTextS = Text ("won_s", pizza.transform);
		ps.prizeText = Text ("prize", pizza.transform);
		ps.prizeTextS = Text ("prize_s", pizza.transform);
		ps.scratchText = Text ("scratch", pizza.transform);
		ps.scratchTextS = Text ("scratch_s", pizza.transform);
		ps.tryAgainButton = Button ("btn_try_again", pizza.transform, pizza, "TryAgain").gameObject;
		Button ("btn_back", pizza.transform, pizza, "Back");

		hud.gives_gems_popup = Obj ("gives_gems", h, false);
		hud.gives_gems_text = Text ("txt", hud.gives_gems_popup.transform);
		// The close button targets the hud with CloseGivesGemsPopup.
		Button ("btn_close", hud.gives_gems_popup.transform, hud.gameObject, "CloseGivesGemsPopup");

		Transform notices = Obj ("notices", h).transform;
		hud.message_top = Text ("message_top", notices);
		hud.mission_finished = Text ("mission_finished", notices);
		hud.bonus_group = Text ("bonus_group", notices);
		// This loop deactivates only the three notice texts made so far; the sprites after it are
		// created inactive through their own argument.
		foreach (Transform n in notices)
			n.gameObject.SetActive (false);
		hud.dishes_collected = Spr ("dishes_collected", notices, Vector3.zero, false);
		hud.minus_gem = Spr ("minus_gem", notices, Vector3.zero, false);
		hud.bonus_great = Spr ("great", notices, Vector3.zero, false);
		hud.bonus_super = Spr ("super", notices, Vector3.zero, false);
		hud.bonus_perfect = Spr ("perfect", notices, Vector3.zero, false);
		hud.speed_up = Spr ("speed_up", notices, Vector3.zero, false);
	}
}
