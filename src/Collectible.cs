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
}
