using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game-scene flow: tutorial flag, the district's level built ahead of the player, shooting stage,
/// enemies, music.
/// </summary>
public class Game : MonoBehaviour
{
	public static Game Instance;

	public bool tutorial;
	// Seconds during which enemies are cleared.
	public float destroy_enemies;
	// Set to spawn a safety cloud under the player.
	public bool activate_save_cloud;
	// Objects spawned for the shooting stage.
	public List<GameObject> shoot_objects = new List<GameObject> ();

	// Level pieces, laid one after another in this order, each piece_length wide.
	public GameObject[] pieces;
	public float piece_length = 30;
	// Where the first piece starts, ahead of the player's start.
	public float first_piece = 20;
	// The district's length in meters; the finale piece goes there.
	public float length = 1500;
	public GameObject finale;
	// Laid instead of the level on the first run: the tutorial's checkpoints.
	public GameObject tutorial_piece;
	public GameObject save_cloud;
	public GameObject flash;
	public AudioClip music_won;
	public AudioClip music_lost;

	// The shooting stage: enemy groups, weapon power-ups laid between them, and its end: the exit
	// gate of a gate's stage or the boss of the finale.
	public GameObject[] shoot_groups;
	public GameObject[] shoot_powerups;
	public GameObject shoot_exit;
	public GameObject shoot_boss;
	// Where the stage starts ahead of the player, and the room each group gets.
	public float shoot_start = 60;
	public float shoot_group_length = 40;

	public float build_ahead = 60;
	public float drop_behind = 30;
	// Enemies within this distance ahead are cleared while destroy_enemies runs.
	public float clear_ahead = 20;
	// Enemies within this distance are cleared when the player dies.
	public float clear_near = 6;

	List<GameObject> level = new List<GameObject> ();
	float start_x;
	float next_x;
	int next_piece;
	bool finale_placed;
	float finale_x;

	void Awake ()
	{
		Instance = this;
		tutorial = PlayerPrefs.GetInt ("tutorial_finished") != 1;
	}

	void Start ()
	{
		start_x = Player.Instance.cachedTransform.position.x;
		next_x = start_x + first_piece;
		// The district's level is built once the tutorial ends, from where the player is then.
		if (tutorial) {
			level.Add ((GameObject)Instantiate (tutorial_piece, new Vector3 (next_x, 0, 0), Quaternion.identity));
		}
	}

	void Update ()
	{
		Player pl = Player.Instance;
		float x = pl.cachedTransform.position.x;

		if (destroy_enemies > 0) {
			destroy_enemies -= Time.deltaTime;
			DestroyEnemies (x, x + clear_ahead);
		}

		if (activate_save_cloud) {
			activate_save_cloud = false;
			Vector3 pos = pl.cachedTransform.position;
			pos.y -= 1.5f;
			Instantiate (save_cloud, pos, Quaternion.identity);
		}

		// Built only while the run moves, so enemies start with the player's speed.
		if (tutorial || pl.shooting_mode || pl.speed <= 0) {
			return;
		}
		BuildLevel (x);
	}

	void BuildLevel (float x)
	{
		float end = start_x + length;
		// After a teleport the level goes on ahead of the player.
		if (next_x < x + first_piece) {
			next_x = x + first_piece;
		}
		while (next_x < x + build_ahead && next_x + piece_length <= end) {
			level.Add ((GameObject)Instantiate (pieces [next_piece], new Vector3 (next_x, 0, 0), Quaternion.identity));
			next_piece = (next_piece + 1) % pieces.Length;
			next_x += piece_length;
		}
		// Its coin is not taken in fly mode: a finale flown past is laid again ahead.
		if (!finale_placed && end < x + build_ahead || finale_placed && x > finale_x + first_piece) {
			finale_placed = true;
			finale_x = Mathf.Max (end, x + first_piece);
			level.Add ((GameObject)Instantiate (finale, new Vector3 (finale_x, 0, 0), Quaternion.identity));
		}

		for (int i = level.Count - 1; i >= 0; i--) {
			if (level [i].transform.position.x + piece_length < x - drop_behind) {
				Destroy (level [i]);
				level.RemoveAt (i);
			}
		}
	}

	void DestroyEnemies (float from, float to)
	{
		foreach (Enemy e in FindObjectsOfType<Enemy> ()) {
			float ex = e.transform.position.x;
			if (ex >= from && ex <= to) {
				Destroy (e.gameObject);
			}
		}
	}

	// notWon: the run ended without winning the district or a best score.
	public void PlayResultMusic (bool notWon)
	{
		MusicController.Instance.PlayMusic (notWon ? music_lost : music_won);
	}

	// A gate's level is its number of groups; the finale has every group, then the boss.
	public void CreateShootLevel (int shootLevel, PlayerTransformation transformation)
	{
		bool finale = transformation == PlayerTransformation.JETPACK_SHOOTING;
		int groups = finale || shootLevel > shoot_groups.Length ? shoot_groups.Length : shootLevel;
		float x = Player.Instance.cachedTransform.position.x + shoot_start;
		for (int i = 0; i < groups; i++) {
			ShootObject (shoot_groups [i], x);
			ShootObject (shoot_powerups [i % shoot_powerups.Length], x + shoot_group_length / 2);
			x += shoot_group_length;
		}
		if (finale) {
			ShootObject (shoot_boss, x);
		} else {
			// The gate sends its name to SwitchGameMode.
			ShootObject (shoot_exit, x).name = shootLevel.ToString ();
		}
	}

	GameObject ShootObject (GameObject prefab, float x)
	{
		GameObject go = (GameObject)Instantiate (prefab, new Vector3 (x, Player.SHOOT_OFFSET_Y, 0), Quaternion.identity);
		shoot_objects.Add (go);
		return go;
	}

	public void ClearNearbyBacterias ()
	{
		float x = Player.Instance.cachedTransform.position.x;
		DestroyEnemies (x - clear_near, x + clear_near);
	}

	public void ActivateFlash ()
	{
		flash.SetActive (true);
		StartCoroutine (HideFlash ());
	}

	IEnumerator HideFlash ()
	{
		yield return new WaitForSeconds (0.2f);
		flash.SetActive (false);
	}
}
