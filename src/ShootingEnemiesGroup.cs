using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A group of enemies of the shooting stage; current is the active group. It comes in when the
/// player nears it, holds ahead of the player at the player's height and fires shots at him until
/// its enemies are shot down. Clearing the boss group wins the stage after the hurray.
/// </summary>
public class ShootingEnemiesGroup : MonoBehaviour
{
	public static ShootingEnemiesGroup current;

	public bool boss;
	// The group comes in when the player is this far before it, and waits there while another
	// group attacks.
	public float come_in = 16;
	// Where it holds, ahead of the player.
	public float hold_ahead = 9;
	public float come_speed = 8;
	public float follow_speed = 3;
	// A shot (a Moover carried along by the player's speed) aimed at the player from one of its
	// enemies every fire_rate seconds.
	public GameObject shot;
	public float shot_speed = 8;
	public float fire_rate = 1.5f;
	public float hit_range = 0.7f;
	public float hurray_time = 2;

	Player pl;
	List<Enemy> enemies = new List<Enemy> ();
	List<Transform> shots = new List<Transform> ();
	float fire_timer;
	bool cleared;

	void Start ()
	{
		pl = Player.Instance;
		enemies.AddRange (GetComponentsInChildren<Enemy> ());
	}

	void Update ()
	{
		if (cleared) {
			return;
		}
		Vector3 pos = transform.position;
		Vector3 ppos = pl.cachedTransform.position;

		if (current != this) {
			if (pos.x > ppos.x + come_in) {
				return;
			}
			if (current != null) {
				pos.x = ppos.x + come_in;
				transform.position = pos;
				return;
			}
			current = this;
			fire_timer = fire_rate;
		}

		pos.x = Toward (pos.x + pl.speed * Time.deltaTime, ppos.x + hold_ahead, come_speed * Time.deltaTime);
		pos.y = Toward (pos.y, ppos.y, follow_speed * Time.deltaTime);
		transform.position = pos;

		UpdateShots (ppos);

		enemies.RemoveAll (e => e == null);
		if (enemies.Count == 0) {
			// Its shots go with the group.
			for (int i = shots.Count - 1; i >= 0; i--) {
				RemoveShot (i);
			}
			cleared = true;
			current = null;
			if (boss) {
				pl.bosswilldown = true;
				StartCoroutine (BossDown ());
			}
			return;
		}

		fire_timer -= Time.deltaTime;
		if (fire_timer <= 0) {
			fire_timer = fire_rate;
			Enemy e = enemies [Random.Range (0, enemies.Count)];
			GameObject go = (GameObject)Instantiate (shot, e.transform.position, Quaternion.identity);
			go.GetComponent<Moover> ().velocity = (ppos - e.transform.position).normalized * shot_speed;
			Game.Instance.shoot_objects.Add (go);
			shots.Add (go.transform);
		}
	}

	void UpdateShots (Vector3 ppos)
	{
		for (int i = shots.Count - 1; i >= 0; i--) {
			Transform s = shots [i];
			bool hit = (s.position - ppos).magnitude < hit_range;
			if (hit) {
				pl.EnemyBulletHit ();
			}
			if (hit || s.position.x < ppos.x - hold_ahead) {
				RemoveShot (i);
			}
		}
	}

	void RemoveShot (int i)
	{
		Game.Instance.shoot_objects.Remove (shots [i].gameObject);
		Destroy (shots [i].gameObject);
		shots.RemoveAt (i);
	}

	static float Toward (float from, float to, float step)
	{
		return from < to ? System.Math.Min (from + step, to) : System.Math.Max (from - step, to);
	}

	IEnumerator BossDown ()
	{
		yield return new WaitForSeconds (hurray_time);
		pl.bossdown = true;
	}
}
