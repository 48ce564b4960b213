using UnityEngine;

/// <summary>
/// A shot of the player; Player sets the launch angle right after creating it. It kills the first
/// enemy it meets and goes away off screen.
/// </summary>
public class Bullet : MonoBehaviour
{
	// Launch angle in radians.
	public float rot;
	// Also carried forward by the player's speed.
	public bool moveforward;
	public float speed = 25;

	bool hit;

	void Update ()
	{
		Vector3 v = new Vector3 (Mathf.Cos (rot), Mathf.Sin (rot), 0) * speed;
		if (moveforward) {
			v.x += Player.Instance.speed;
		}
		transform.position += v * Time.deltaTime;

		Vector3 vp = Camera.main.WorldToViewportPoint (transform.position);
		if (vp.x < -0.1f || vp.x > 1.1f || vp.y < -0.1f || vp.y > 1.1f) {
			Destroy (gameObject);
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		Enemy enemy = other.GetComponent<Enemy> ();
		if (hit || enemy == null) {
			return;
		}
		hit = true;
		if (enemy.kill_effect != null) {
			Instantiate (enemy.kill_effect, enemy.transform.position, Quaternion.identity);
		}
		Destroy (enemy.gameObject);
		MissionManager.Instance.AddKillBacteria ();
		ChallengeManager.Instance.AddBacteriaDead ();
		Destroy (gameObject);
	}
}
