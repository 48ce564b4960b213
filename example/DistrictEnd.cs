// The end of a run in the district scenes: the continue menu, the stats screen, and the result
// window prefab (game_result) with its new-record prefab. Blank placeholders stand for art.
using UnityEngine;

public static partial class Scenes
{
	static void BuildDistrictEnd (Hud hud, Transform gui)
	{
		// Continue menu: second chance, key, video, or end the run
		MenuKey key = Obj<MenuKey> ("menu_key", gui, false);
		Transform k = key.transform;
		key.btn_second_chance = Button ("btn_second_chance", k, key.gameObject, "SecondChance").gameObject;
		key.btn_key = Button ("btn_key", k, key.gameObject, "UseKey").gameObject;
		key.btn_video = Button ("btn_video", k, key.gameObject, "WatchVideo").gameObject;
		Button ("btn_no", k, key.gameObject, "No");
		hud.menu_key = key;

		// Stats beside the result window: with no main_menu, Back returns to the result
		MenuResultStat stat = Obj<MenuResultStat> ("stats", gui, false);
		stat.txt_stat_distance_all = Text ("distance_all", stat.transform);
		stat.txt_stat_distance_best = Text ("distance_best", stat.transform);
		stat.txt_stat_total_gold = Text ("total_gold", stat.transform);
		Button ("btn_back", stat.transform, stat.gameObject, "Back");

		// Result window: it hides the controls and shares the HUD's shop, gold popup and status popup
		GameObject go = Prefab ("game_result");
		MenuResult r = go.AddComponent<MenuResult> ();
		Transform t = go.transform;
		r.hud = hud.gamebutton_Jet_left.transform.parent.gameObject;
		r.shop = hud.shop;
		r.popup_gold = hud.popup_gold;
		r.popup_status = hud.shop.popup_status;
		r.stats = stat.gameObject;
		r.menuscore = Obj ("menuscore", t, false);
		Transform s = r.menuscore.transform;
		r.txt_best = Text ("txt_best", s);
		r.txt_score = Text ("txt_score", s);
		r.txt_score_s = Text ("txt_score_s", s);
		r.txt_distance = Text ("txt_distance", s);
		r.txt_bonus = Text ("txt_bonus", s);
		r.txt_goldp = Text ("txt_goldp", s);
		r.txt_gold = Text ("txt_gold", s);
		r.txt_previous = Text ("txt_previous", s);
		r.txt_friendbonnus = Text ("txt_friendbonus", s);
		r.friends = new GameObject[3];
		for (int i = 0; i < r.friends.Length; i++)
			r.friends [i] = Spr ("friend_" + (i + 1), t, Vector3.zero, false);
		r.fireworks_particles = Fx ("fireworks", t, false).gameObject;
		r.mission = MissionPanel (Obj<MenuMission> ("missions", t));
		r.btn_share = Button ("btn_share", t, go, "FacebookShare").gameObject;
		Button ("btn_ready", t, go, "Ready");
		Button ("btn_stats", t, go, "ShowStat");
		Button ("btn_shop", t, go, "OpenShop");
		r.image_for_share_pref = Prefab ("image_for_share");
		r.image_for_share_pref.AddComponent<SpriteRenderer> ().sprite = blank;
		r.new_record_prefab = NewRecord ();
		hud.game_result_pref = go;
	}

	// The new-record popup: the run's score, distance and total (with its shadow), share and close.
	static GameObject NewRecord ()
	{
		GameObject go = Prefab ("new_record");
		MenuRecord rec = go.AddComponent<MenuRecord> ();
		Transform t = go.transform;
		Text ("param_score", t);
		Text ("param_distance", t);
		Text ("shadow", Text ("param_final_score", t).transform);
		rec.btn_share = Button ("btn_share", t, go, "FacebookShare").gameObject;
		Button ("btn_close", t, go, "Close");
		return go;
	}
}
