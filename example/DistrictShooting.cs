// The shooting stage in the district scenes: the gate piece of the run, the finale with the
// transformation coin, the stage's enemy groups, boss, exit gate and weapon power-ups, the won/lost
// popups, the map and the diploma that end a district. Blank placeholders stand for art.
using UnityEngine;

public static partial class Scenes
{
	static void BuildShooting (Game game, Hud hud)
	{
		// The run: a gate piece after the others (its gate's name is the stage's level), and the
		// finale at the district's end, where the transformation coin starts the final stage
		GameObject gatePiece = Prefab ("piece_gate");
		Gate (Obj ("1", gatePiece.transform)).transform.localPosition = new Vector3 (15, 0, 0);
		GameObject[] pieces = new GameObject[game.pieces.Length + 1];
		game.pieces.CopyTo (pieces, 0);
		pieces [pieces.Length - 1] = gatePiece;
		game.pieces = pieces;
		game.finale = Prefab ("finale");
		GameObject coin = Spr ("transformation_coin", game.finale.transform, new Vector3 (5, 0, 0));
		BoxCollider2D coinBox = coin.AddComponent<BoxCollider2D> ();
		coinBox.size = new Vector2 (1, 12);
		coinBox.isTrigger = true;
		coin.AddComponent<Collectible> ().type = Collectible.Collectables.TRANSFORMATION_COIN;

		// The stage: groups of enemies in a row that fire shots, the boss with two escorts, the
		// exit gate, and the weapon power-ups (seconds of the weapon), also sold by the minishops
		GameObject kill = Prefab ("shoot_kill_effect");
		kill.AddComponent<ParticleSystem> ();
		GameObject shot = Prefab ("enemy_shot");
		shot.AddComponent<SpriteRenderer> ().sprite = blank;
		shot.AddComponent<Moover> ().AddPlayerVelocityToo = true;
		game.shoot_groups = new GameObject[] {
			EnemyGroup ("shoot_group_1", shot, kill, "enemy", "enemy"),
			EnemyGroup ("shoot_group_2", shot, kill, "enemy", "enemy", "enemy")
		};
		game.shoot_boss = EnemyGroup ("shoot_boss", shot, kill, "boss", "escort", "escort");
		ShootingEnemiesGroup boss = game.shoot_boss.GetComponent<ShootingEnemiesGroup> ();
		boss.boss = true;
		boss.fire_rate = 1;
		boss.transform.Find ("boss").localScale = new Vector3 (2, 2, 1);
		game.shoot_exit = Gate (Prefab ("shoot_exit"));
		game.shoot_powerups = new GameObject[] {
			WeaponPowerup ("shoot_weapon2", Collectible.Collectables.SHOOT_POWERUP_WEAPON2),
			WeaponPowerup ("shoot_weapon3", Collectible.Collectables.SHOOT_POWERUP_WEAPON3)
		};
		hud.minishop_weapon2.GetComponent<Minishop> ().prefab_pup.GetComponent<Collectible> ().param = 10;
		hud.minishop_weapon3.GetComponent<Minishop> ().prefab_pup.GetComponent<Collectible> ().param = 10;

		// The end of a district: the won and lost popups, the map and the diploma
		hud.shooting_won_pref = ShootingPopup ("shooting_won", MenuShootingPopup.ShootingEndPopupType.WON);
		hud.shooting_lost_pref = ShootingPopup ("shooting_lost", MenuShootingPopup.ShootingEndPopupType.LOST);
		hud.menu_map_pref = GameMap ();
		hud.menu_diploma_pref = Prefab ("diploma");
		Spr ("picture", hud.menu_diploma_pref.transform, Vector3.zero);
	}

	// A switch-gamemode gate across the whole height of the screen.
	static GameObject Gate (GameObject go)
	{
		go.AddComponent<SpriteRenderer> ().sprite = blank;
		BoxCollider2D box = go.AddComponent<BoxCollider2D> ();
		box.size = new Vector2 (2, 12);
		box.isTrigger = true;
		go.AddComponent<AudioSource> ();
		go.AddComponent<Objects> ().type = Objects.Objtypes.SWITCH_GAMEMODE;
		return go;
	}

	static GameObject EnemyGroup (string name, GameObject shot, GameObject kill, params string[] enemies)
	{
		GameObject go = Prefab (name);
		go.AddComponent<ShootingEnemiesGroup> ().shot = shot;
		for (int i = 0; i < enemies.Length; i++)
			Foe (enemies [i], go.transform, i * 1.5f, 0, Enemy.Enemies.ENEMY_SPIKES, kill);
		return go;
	}

	static GameObject WeaponPowerup (string name, Collectible.Collectables type)
	{
		GameObject go = Prefab (name);
		go.AddComponent<SpriteRenderer> ().sprite = blank;
		go.AddComponent<BoxCollider2D> ().isTrigger = true;
		Collectible c = go.AddComponent<Collectible> ();
		c.type = type;
		c.param = 10;
		return go;
	}

	// The popup over the result window after the finale: the district's name and the news; the
	// lost one offers the next district for gems.
	static GameObject ShootingPopup (string name, MenuShootingPopup.ShootingEndPopupType type)
	{
		GameObject go = Prefab (name);
		go.transform.localPosition = new Vector3 (0, 0, -1);
		MenuShootingPopup p = go.AddComponent<MenuShootingPopup> ();
		Transform t = go.transform;
		p.shootingEndPopupType = type;
		p.top_text = Text ("top_text", t);
		p.middle_text = Text ("middle_text", t);
		Button ("btn_close", t, go, "Close");
		if (type == MenuShootingPopup.ShootingEndPopupType.LOST) {
			Transform btn = Button ("btn_continue", t, go, "Continue").transform;
			p.continue_text = Text ("text", btn);
			p.continue_price = Text ("price", btn);
			p.price_gem = Spr ("gem", btn, Vector3.zero);
		}
		return go;
	}

	// The map in the game (the HUD gives it the shop and the gem popup): Play goes on to the
	// district through the loading scene, Back to the menu.
	static GameObject GameMap ()
	{
		GameObject go = Prefab ("map");
		Button ("btn_back", go.transform, go, "Back");
		MapDistricts (go.AddComponent<MenuMap> ());
		return go;
	}
}
