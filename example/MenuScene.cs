// The menu scene (1): the main menu, the screens and pop-ups it opens, and the prefabs it copies.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildMenu ()
	{
		// Managers first, so they are awake before the menu's OnEnable reads them.
		Transform sys = Root ("menu_managers").transform;
		Obj<TextManager> ("TextManager", sys).Default_language = "en";
		Obj<MissionManager> ("MissionManager", sys);
		GameObject music = Obj ("music", sys);
		music.AddComponent<AudioSource> ();
		music.AddComponent<MusicController> ().nextAudioClip = Clip ("menu_music");

		Transform root = Root ("menu").transform;
		Camera cam = Obj<Camera> ("Main Camera", root);
		cam.gameObject.tag = "MainCamera";
		cam.orthographic = true;
		cam.gameObject.AddComponent<Control> ().iGUICam = cam;
		AspectRatioCamera arc = cam.gameObject.AddComponent<AspectRatioCamera> ();
		arc.fov_osize_4_3 = arc.fov_osize_3_2 = arc.fov_osize_16_10 = arc.fov_osize_16_9 = 5f;
		// The buttons' sounds play through the camera's source, at the sound setting's volume.
		cam.gameObject.AddComponent<AudioSource> ();
		cam.gameObject.AddComponent<SfxController> ();
		cam.gameObject.AddComponent<GUIH> ();

		// The city background scrolling behind the menu, and the figure running across it.
		Obj<MeshRenderer> ("background", root).gameObject.AddComponent<MenuScroller> ().speed = 0.01f;
		GameObject runner = Obj ("running_figure", root);
		runner.transform.position = new Vector3 (-12, -3, 0);
		runner.AddComponent<SpriteRenderer> ().sprite = BlankSprite ("runner");
		runner.AddComponent<MenuPlayer> ();

		GameObject main = Obj ("main_menu", root);
		MenuMain m = main.AddComponent<MenuMain> ();
		Transform mt = main.transform;

		// Pop-ups beside main_menu, so they show over any screen.
		m.popupStatus = Obj<PopupStatus> ("popup_status", root, false);
		m.popupStatus.statusText = Obj<Text> ("text", m.popupStatus.transform);
		m.popupStatus.closeButton = Button ("btn_close", m.popupStatus.transform, m.popupStatus.gameObject, "Close").gameObject;
		m.menu_reward = MenuRewardPopup (root);

		// The shop and the buy pop-ups that open it.
		MenuShop shop = Shop (root, m.popupStatus, null);
		m.shop = shop;
		m.popup_heart = MenuPopup ("popup_heart", root, shop, main, MenuPopupBuy.TYPE.POP_HEART);
		m.popup_gold = MenuPopup ("popup_gold", root, shop, main, MenuPopupBuy.TYPE.POP_GOLD);
		m.popup_gem = MenuPopup ("popup_gem", root, shop, main, MenuPopupBuy.TYPE.POP_GEM);

		// The remove-ads offer.
		m.popremovead = MenuPage<MenuBuyRemovead> ("popremovead", root);
		Button ("btn_buy", m.popremovead.transform, m.popremovead.gameObject, "Buy");

		// Main menu: a button per handler, the texts, the status bar, the friends leaderboard.
		List<MenuButton> buttons = new List<MenuButton> ();
		foreach (string h in new[] { "Play", "OpenShop", "OpenShopADs", "OpenOptions", "OpenCharacters", "ShowMissions",
			"Stats", "OpenMapMenu", "GetDailyBonus", "ResetAll", "ShowAch", "ShowGlobalScore", "InviteFriends", "ShowSelfies", "CameraPermission" })
			buttons.Add (Button ("btn_" + h.ToLower (), mt, main, h));
		buttons.Add (Button ("btn_luckyspin", mt, main, "LuckySpin"));
		buttons.Add (Button ("btn_luckyspin_free", mt, main, "LuckySpin"));
		buttons.Add (Button ("facebook_login", mt, main, "LoginFacebook"));
		m.disableBeforeGame = buttons.ToArray ();
		// A swipe to the left opens the map.
		mt.Find ("btn_openmapmenu").GetComponent<MenuButton> ().swipe_activate = Control.SWIPES.RIGHT_2_LEFT;
		m.btn_luckyspin = mt.Find ("btn_luckyspin").gameObject;
		m.btn_luckyspin_free = mt.Find ("btn_luckyspin_free").gameObject;
		m.facebook_login = mt.Find ("facebook_login").gameObject;
		m.daily_reward_button = mt.Find ("btn_getdailybonus").gameObject;
		m.txt_bestscore = Text ("txt_bestscore", mt, "0");
		m.rank_text = Text ("rank_text", mt, "1");
		m.points = Obj ("points", mt);
		m.garfield_fb_rank = Obj ("fb_rank", mt);
		m.go = Obj ("go", mt);
		m.status = Obj<MenuStatus> ("status", mt);
		m.status.hearts = Text ("hearts", m.status.transform);
		m.status.coins = Text ("coins", m.status.transform);
		m.status.gems = Text ("gems", m.status.transform);
		m.status.heart_anim = Obj<Animation> ("heart", m.status.transform);
		m.highscore = Obj ("highscore", mt);
		ScrollBox scroll = Obj<ScrollBox> ("scroll_bg", m.highscore.transform);
		scroll.gameObject.AddComponent<BoxCollider> ();
		scroll.list = Obj ("scroll_list", m.highscore.transform).transform;
		m.prefab_scoreitems = new GameObject[5];
		for (int i = 0; i < 5; i++)
			m.prefab_scoreitems [i] = MenuScoreRow ("scoreitem_" + (i + 1));
		m.heart_send = MenuHeartPopup ("heart_send", mt, false);
		m.heart_recv = MenuHeartPopup ("heart_recv", mt, true);
		m.objsActivateOnBack = new[] { main };
		m.selfies_manager_pref = MenuSelfies ();

		GameObject daily = Prefab ("daily_reward");
		daily.AddComponent<MenuDailyBonus> ();
		m.daily_reward_prefab = daily;

		GameObject rate = Prefab ("rate_me");
		MenuRateMe rm = rate.AddComponent<MenuRateMe> ();
		m.rate_me_prefab = rate;
		rm.stars = new GameObject[5];
		for (int i = 1; i <= 5; i++) {
			Button ("btn_star_" + i, rate.transform, rate, "SetStars", i.ToString ());
			rm.stars [i - 1] = Obj ("star", rate.transform.Find ("btn_star_" + i));
		}
		Button ("btn_rate", rate.transform, rate, "Rate");
		Button ("btn_back", rate.transform, rate, "Back");

		// House ad, shown by AdmobGameManager when no video ad can be had.
		MenuOurAds ads = Obj<MenuOurAds> ("our_ads", root, false);
		ads.main_menu = main;
		ads.link = "https://example.com/";
		ads.adImage = Obj<SpriteRenderer> ("image", ads.transform);
		ads.adImage.sprite = BlankSprite ("our_ad");
		Button ("btn_open", ads.transform, ads.gameObject, "OpenLink");
		Button ("btn_close", ads.transform, ads.gameObject, "Close");

		// Ad prints shop.
		MenuShopADs sa = ShopAds (root, shop, m.popup_gem, m.popupStatus, null, null, "user_pic_1", "user_pic_2");
		m.shopADs = sa.gameObject;
		sa.main = main;

		// Options: sound and music toggles.
		MenuOptions opt = MenuPage<MenuOptions> ("options", root);
		opt.main = main;
		m.options = opt.gameObject;
		MenuFrame (opt.transform, new Vector3 (13, 9, 1));
		MenuButtonLooks (opt.transform.Find ("btn_back").GetComponent<MenuButton> ());
		MenuToggle ("btn_sound", opt.transform, "sound");
		MenuToggle ("btn_music", opt.transform, "music");

		// Characters: the chosen figure, shown by MenuPlayerInitializer.
		MenuOptions chars = MenuPage<MenuOptions> ("characters", root);
		chars.main = main;
		m.characters = chars.gameObject;
		MenuPlayerInitializer mpi = chars.gameObject.AddComponent<MenuPlayerInitializer> ();
		mpi.localSize = Vector3.one;
		mpi.prefab_players = new GameObject[3];
		string[] figures = { "cat", "dog", "kitten" };
		for (int i = 0; i < 3; i++) {
			mpi.prefab_players [i] = Prefab ("player_" + figures [i]);
			mpi.prefab_players [i].AddComponent<SpriteRenderer> ().sprite = BlankSprite (figures [i]);
		}

		// Invite friends.
		MenuOptions invite = MenuPage<MenuOptions> ("invite_friends", root);
		invite.main = main;
		m.invite_friends = invite.gameObject;
		Button ("btn_invite", invite.transform, FacebookManager.Instance.gameObject, "InviteFriend");

		// Missions.
		MenuMission mis = MissionPanel (MenuPage<MenuMission> ("missions", root));
		m.missions = mis.gameObject;
		mis.reward = m.menu_reward;
		MenuMenuMission mmm = mis.gameObject.AddComponent<MenuMenuMission> ();
		mmm.popup_gold = m.popup_gold;
		mmm.shop = shop;

		// Lucky wheel, with its sounds.
		MenuSpinner spin = Spinner ("luckyspin", root, m.popup_gem, m.menu_reward, shop, m.popupStatus);
		m.luckyspin = spin.gameObject;
		spin.gameObject.AddComponent<SfxController> ();
		spin.sfx_spin = Clip ("spin");
		spin.sfx_loose = Clip ("loose");
		spin.main = main;

		// Statistics.
		MenuResultStat stat = MenuPage<MenuResultStat> ("stats", root);
		m.stats = stat.gameObject;
		stat.main_menu = main;
		stat.txt_stat_distance_all = Text ("distance_all", stat.transform);
		stat.txt_stat_distance_best = Text ("distance_best", stat.transform);
		stat.txt_stat_total_gold = Text ("total_gold", stat.transform);

		// Map of the districts.
		MenuMap map = MapDistricts (MenuPage<MenuMap> ("map", root));
		// A swipe to the right goes back.
		map.transform.Find ("btn_back").GetComponent<MenuButton> ().swipe_activate = Control.SWIPES.LEFT_2_RIGHT;
		m.map = map.gameObject;
		map.menu_main = main;
		map.popup_gem = m.popup_gem;
		map.ms = shop;
	}

	/// <summary>A framed panel, scaled to size: frame and mask of nine pieces each, and the tiled background.</summary>
	static void MenuFrame (Transform parent, Vector3 size)
	{
		GameObject go = Obj ("frame", parent);
		go.transform.localScale = size;
		Frame f = go.AddComponent<Frame> ();
		f.frame = MenuFramePieces ("frame", go.transform, new Texture2D (12, 12));
		f.frame_mask = MenuFramePieces ("frame_mask", go.transform, new Texture2D (12, 12));
		f.bg = Obj<MeshRenderer> ("bg", go.transform).gameObject;
		f.tex_bg = new Texture2D (4, 4);
		f.mat_framebg = new Material ();
		f.bg_texscale = new Vector2 (1, 1);
		f.sortid = 10;
	}

	static FrameTexture MenuFramePieces (string name, Transform parent, Texture2D tex)
	{
		FrameTexture ft = Obj<FrameTexture> (name, parent);
		for (int i = 0; i < 9; i++)
			Obj<MeshRenderer> ("piece_" + i, ft.transform);
		ft.framemat = new Material ();
		ft.tex = tex;
		return ft;
	}

	/// <summary>Texture looks: the button's framed face shows the normal or the pushed texture.</summary>
	static void MenuButtonLooks (MenuButton b)
	{
		b.texNormal = new Texture2D (12, 12);
		b.texPush = new Texture2D (12, 12);
		MenuFramePieces ("face", b.transform, b.texNormal);
	}

	/// <summary>A toggle kept in a preference: the button's own look when off, its "on" child when on.</summary>
	static void MenuToggle (string name, Transform parent, string preference)
	{
		MenuButton b = Button (name, parent, null, "");
		b.gameObject.AddComponent<SpriteRenderer> ().sprite = BlankSprite (name);
		b.ArrowTogglemode = MenuButton.ToggleMode.SingleToggle;
		b.PreferenceValue = preference;
		Obj<SpriteRenderer> ("on", b.transform).sprite = BlankSprite (name + "_on");
	}

	/// <summary>A friends-leaderboard row: name, score, rank, picture and the heart sender.</summary>
	static GameObject MenuScoreRow (string name)
	{
		GameObject row = Prefab (name);
		Transform t = row.transform;
		foreach (string n in new[] { "user_name", "user_score", "user_score_shadow", "user_rank" })
			Text (n, t);
		Obj<SpriteRenderer> ("user_pic", t).sprite = BlankSprite ("user_pic");
		MenuHeartSentTimer timer = row.AddComponent<MenuHeartSentTimer> ();
		timer.btn_heart = Button ("btn_heart", t, null, "SendHeart").gameObject;
		timer.txt_timer = Text ("txt_timer", t);
		return row;
	}

	static MenuHeartPop MenuHeartPopup (string name, Transform parent, bool received)
	{
		MenuHeartPop p = Obj<MenuHeartPop> (name, parent, false);
		p.received = received;
		p.friend_name = Text ("friend_name", p.transform);
		p.friend_pic = Obj<SpriteRenderer> ("friend_pic", p.transform);
		Button ("btn_close", p.transform, p.gameObject, "Close");
		return p;
	}
}
