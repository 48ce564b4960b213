// The host's scene files: each scene of the game built in code, as the Unity editor's scenes and
// prefabs would hold it. Objects are built under inactive roots and woken together at the end,
// as a scene load wakes its objects after every field is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string DISTRICT = "game_garfield_district_";

	static List<GameObject> roots = new List<GameObject> ();
	static Transform prefabs;

	public static void Register ()
	{
		EngineHost.RegisterScene (0, "boot", () => Build (BuildBoot));
		EngineHost.RegisterScene (1, "menu", () => Build (BuildMenu));
		EngineHost.RegisterScene (2, "loading", () => Build (BuildLoading));
		for (int d = 1; d <= 5; d++) {
			int district = d;
			EngineHost.RegisterScene (2 + d, DISTRICT + d, () => Build (() => BuildDistrict (district)));
		}
	}

	static void Build (Action build)
	{
		roots.Clear ();
		prefabs = null;
		build ();
		foreach (GameObject root in roots)
			root.SetActive (true);
	}

	/// <summary>A scene root, woken when the whole scene is built.</summary>
	public static GameObject Root (string name)
	{
		GameObject go = new GameObject (name);
		go.SetActive (false);
		roots.Add (go);
		return go;
	}

	/// <summary>A prefab: kept under an inactive holder, so only its copies run.</summary>
	public static GameObject Prefab (string name)
	{
		if (prefabs == null) {
			GameObject holder = new GameObject ("prefabs");
			holder.SetActive (false);
			prefabs = holder.transform;
		}
		return Obj (name, prefabs);
	}

	public static GameObject Obj (string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent, false);
		go.SetActive (active);
		return go;
	}

	public static T Obj<T> (string name, Transform parent, bool active = true) where T : Component
	{
		return Obj (name, parent, active).AddComponent<T> ();
	}

	public static TextMesh Text (string name, Transform parent, string text = "")
	{
		TextMesh t = Obj<TextMesh> (name, parent);
		t.text = text;
		return t;
	}

	/// <summary>A MenuButton with a collider that `tap` can hit; it sends function to target.</summary>
	public static MenuButton Button (string name, Transform parent, GameObject target, string function, string parameter = "")
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<BoxCollider> ();
		MenuButton b = go.AddComponent<MenuButton> ();
		b.targetObject = target;
		b.targetFunction = function;
		b.targetParameter = parameter;
		return b;
	}

	/// <summary>An inactive screen with its component and a Back button sending "Back" to it.</summary>
	static T MenuPage<T> (string name, Transform parent) where T : Component
	{
		GameObject go = Obj (name, parent, false);
		Button ("btn_back", go.transform, go, "Back");
		return go.AddComponent<T> ();
	}

	/// <summary>A buy pop-up with Back and Shop buttons.</summary>
	static MenuPopupBuy MenuPopup (string name, Transform parent, MenuShop shop, GameObject main, MenuPopupBuy.TYPE type, GameObject letsRun = null)
	{
		MenuPopupBuy p = MenuPage<MenuPopupBuy> (name, parent);
		p.shop = shop;
		p.main = main;
		p.lets_run = letsRun;
		p.type = type;
		Button ("btn_shop", p.transform, p.gameObject, "Shop");
		return p;
	}

	/// <summary>A row of five pack buttons sending function with "1".."5".</summary>
	static GameObject MenuPacks (string name, Transform parent, GameObject target, string function)
	{
		GameObject row = Obj (name, parent);
		for (int i = 1; i <= 5; i++)
			Button ("btn_pack_" + i, row.transform, target, function, i.ToString ());
		return row;
	}

	/// <summary>The shop (inactive): three tabs of five packs, the gem packs with store prices and the remove-ads
	/// price last, free gems, the no-gem popup and Back; in a run (no main screen) Back brings back letsRun.</summary>
	static MenuShop Shop (Transform parent, PopupStatus status, GameObject letsRun)
	{
		MenuShop shop = MenuPage<MenuShop> ("shop", parent);
		shop.popup_status = status;
		shop.lets_run = letsRun;
		Transform st = shop.transform;
		foreach (string tab in new[] { "Gems", "Coins", "Hearts" })
			Button ("btn_tab_" + tab.ToLower (), st, shop.gameObject, "Show" + tab);
		shop.shop_gems = MenuPacks ("shop_gems", st, shop.gameObject, "BuyItem");
		shop.shop_coins = MenuPacks ("shop_coins", st, shop.gameObject, "BuyItem");
		shop.shop_hearts = MenuPacks ("shop_hearts", st, shop.gameObject, "BuyItem");
		shop.RemoveAdBtn = Obj ("btn_removead", st);
		List<TextMesh> prices = new List<TextMesh> ();
		for (int i = 1; i <= 5; i++)
			prices.Add (Text ("price", shop.shop_gems.transform.Find ("btn_pack_" + i), "$" + (i * 2 - 1) + ".99"));
		prices.Add (Text ("price", shop.RemoveAdBtn.transform, "$1.99"));
		shop.prices = prices.ToArray ();
		shop.free_gems_Btn = Button ("btn_freegems", st, shop.gameObject, "FreeGems").gameObject;
		shop.popup_nogem = MenuPopup ("popup_nogem", st, shop, null, MenuPopupBuy.TYPE.POP_GEM).gameObject;
		return shop;
	}

	/// <summary>The reward popup: coins, gems or hearts with the amount, or a rank; Collect credits it.</summary>
	static MenuReward MenuRewardPopup (Transform parent)
	{
		MenuReward r = Obj<MenuReward> ("menu_reward", parent, false);
		Transform t = r.transform;
		r.items = Obj ("items", t);
		r.coins = Obj ("coins", r.items.transform);
		r.gems = Obj ("gems", r.items.transform);
		// The big prize's jingle, played when the gems show.
		r.gems.AddComponent<AudioSource> ().clip = Clip ("mega_prize");
		r.gems.AddComponent<MenuMegaPrize> ();
		r.hearts = Obj ("hearts", r.items.transform);
		r.txt = Text ("txt", r.items.transform);
		r.txt_s = Text ("txt_s", r.items.transform);
		r.rank = Obj ("rank", t);
		r.rank_txt = Text ("rank_txt", r.rank.transform);
		r.rank_txt_s = Text ("rank_txt_s", r.rank.transform);
		r.ads_image = Obj ("ads_image", t);
		r.effect = Obj<ParticleSystem> ("effect", t);
		Obj<SpriteRenderer> ("rays", t).gameObject.AddComponent<RotateAround> ().zRotation = -30;
		AudioClip sound = Clip ("reward");
		r.effect.gameObject.AddComponent<AudioSource> ().clip = sound;
		r.effect.gameObject.AddComponent<SfxController> ().sfx = sound;
		Button ("btn_collect", t, r.gameObject, "Collect");
		return r;
	}

	/// <summary>The mission panel's stars, rank and three lines with their in-progress, completed and collect parts.</summary>
	static MenuMission MissionPanel (MenuMission mis)
	{
		Transform t = mis.transform;
		mis.stars = new[] { Obj ("star_1", t), Obj ("star_2", t), Obj ("star_3", t) };
		mis.rank_texts = new[] { Text ("rank", t) };
		mis.rankname = Text ("rankname", t);
		mis.rankname_s = Text ("rankname_s", t);
		for (int i = 1; i <= 3; i++) {
			GameObject line = Obj ("mission_" + i, t);
			line.AddComponent<MenuMissionLine> ();
			Transform comp = Obj ("comp", line.transform).transform;
			Text ("text", comp);
			Text ("status", comp);
			Transform uncomp = Obj ("uncomp", line.transform).transform;
			Text ("text", uncomp);
			Text ("status", uncomp);
			Obj ("mission_ok_slider", uncomp);
			Text ("text", Button ("btn_skip", uncomp, line, "Skip").transform);
			Text ("text", Button ("collect", line.transform, line, "Collect").transform);
		}
		return mis;
	}

	/// <summary>The lucky wheel: free and paid spin, the lose prompt with respin.</summary>
	static MenuSpinner Spinner (string name, Transform parent, MenuPopupBuy popbuy, MenuReward reward, MenuShop shop, PopupStatus status)
	{
		MenuSpinner spin = MenuPage<MenuSpinner> (name, parent);
		spin.gameObject.AddComponent<AudioSource> ();
		spin.popbuy = popbuy;
		spin.reward = reward;
		spin.shop = shop;
		spin.popup_status = status;
		spin.wheel = Obj ("wheel", spin.transform);
		spin.btn_free = Button ("btn_spinfree", spin.transform, spin.gameObject, "SpinFree").gameObject;
		spin.btn_buy = Button ("btn_spinbuy", spin.transform, spin.gameObject, "SpinBuy").gameObject;
		spin.loose_menu = Obj ("loose_menu", spin.transform, false);
		Button ("btn_respin", spin.loose_menu.transform, spin.gameObject, "LooseRespin");
		Button ("btn_close", spin.loose_menu.transform, spin.gameObject, "LooseClose");
		return spin;
	}

	/// <summary>The map's five districts: 1 plays; 2..5 show play, or a price with gems, or a padlock.</summary>
	static MenuMap MapDistricts (MenuMap map)
	{
		map.buttonsBuy = new GameObject[4];
		map.padlocks = new GameObject[4];
		map.buttons_gems = new GameObject[4];
		map.buttonsBuyPrices = new TextMesh[4];
		map.buttonsPlay = new GameObject[4];
		for (int d = 1; d <= 5; d++) {
			Transform e = Obj ("district_" + d, map.transform).transform;
			GameObject play = Button ("btn_play", e, map.gameObject, "PlayDistrict", d.ToString ()).gameObject;
			if (d == 1)
				continue;
			map.buttonsPlay [d - 2] = play;
			map.buttonsBuy [d - 2] = Button ("btn_buy", e, map.gameObject, "PlayDistrict", d.ToString ()).gameObject;
			map.buttons_gems [d - 2] = Obj ("gems", map.buttonsBuy [d - 2].transform);
			map.buttonsBuyPrices [d - 2] = Text ("price", map.buttonsBuy [d - 2].transform);
			map.padlocks [d - 2] = Obj ("padlock", e);
		}
		return map;
	}

	/// <summary>The ad prints shop (found by name "shop_ADs" by the Facebook manager): packs, the users'
	/// pictures, the share dialog and its card prefab; a connecting popup of its own unless given one.</summary>
	static MenuShopADs ShopAds (Transform parent, MenuShop shop, MenuPopupBuy nogem, PopupStatus status, GameObject conn, Sprite pic, params string[] pics)
	{
		MenuShopADs sa = MenuPage<MenuShopADs> ("shop_ADs", parent);
		sa.shop = shop;
		sa.popup_nogem = nogem;
		sa.popupStatus = status;
		sa.popup_conn = conn ?? Obj ("popup_conn", sa.transform, false);
		sa.content_go = MenuPacks ("content", sa.transform, sa.gameObject, "BuyItem");
		sa.user_pics = Array.ConvertAll (pics, n => Pic (n, sa.content_go.transform, pic));
		sa.dialog_go = Obj ("dialog", sa.transform, false);
		sa.dialog_text = Text ("text", sa.dialog_go.transform);
		Button ("btn_share", sa.dialog_go.transform, sa.gameObject, "FacebookShare");
		Button ("btn_close", sa.dialog_go.transform, sa.gameObject, "CloseSharing");
		GameObject card = Prefab ("share_card");
		StarringYouAdFbShare share = card.AddComponent<StarringYouAdFbShare> ();
		share.users_pics = new[] { Pic ("user_pic", card.transform, pic) };
		share.fb_names = new[] { Text ("fb_name", card.transform) };
		sa.share_prefab = card;
		return sa;
	}

	static GameObject Pic (string name, Transform parent, Sprite sprite)
	{
		SpriteRenderer r = Obj<SpriteRenderer> (name, parent);
		r.sprite = sprite;
		return r.gameObject;
	}

	/// <summary>Blank art: a small empty picture.</summary>
	static Sprite BlankSprite (string name)
	{
		Sprite s = Sprite.Create (new Texture2D (4, 4), new Rect (0, 0, 4, 4), new Vector2 (0.5f, 0.5f));
		s.name = name;
		return s;
	}

	/// <summary>Blank sound.</summary>
	static AudioClip Clip (string name)
	{
		return new AudioClip { name = name };
	}
}
