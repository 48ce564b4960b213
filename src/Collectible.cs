using UnityEngine;

/// <summary>
/// A pickup of the level; its type tells Player.Pickup what was collected.
/// </summary>
public class Collectible : MonoBehaviour
{
	public enum Collectables
	{
		COIN_BRONZE,
		COIN_SILVER,
		COIN_GOLD,
		COIN_GOLD_HOLE,
		COIN_EXTRA,
		FLY_SILVER_COIN,
		FLY_GOLD_COIN,
		BIG_FLY_COIN,
		POWERUP_GIANT,
		POWERUP_GLIDE,
		POWERUP_MAGNET,
		POWERUP_SHIELD,
		POWERUP_SUPERSHIELD,
		SHOOT_POWERUP_WEAPON2,
		SHOOT_POWERUP_WEAPON3,
		TRANSFORMATION_COIN
	}

	public Collectables type;
	// Handed to Player.Pickup (seconds of a shooting weapon).
	public float param;
	// Paid as bonus score when every coin of this one's group (its parent) is picked.
	public int group_bonus;
	public float magnet_range = 6;
	public float magnet_speed = 25;

	[HideInInspector]
	public bool picked;

	void Update ()
	{
		Player pl = Player.Instance;
		if (!pl.isMagnet ()) {
			return;
		}
		Vector3 d = pl.cachedTransform.position - transform.position;
		if (d.magnitude < magnet_range) {
			transform.position += d.normalized * magnet_speed * Time.deltaTime;
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (picked || !other.CompareTag ("Player") || Player.Instance.isDead) {
			return;
		}
		picked = true;
		Player.Instance.Pickup (type, param);
		CollectibleManager.Instance.Collected (this);
		Destroy (gameObject);
	}
}
