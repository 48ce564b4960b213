using UnityEngine;

/// <summary>
/// A shot of the player; Player sets the launch angle right after creating it.
/// </summary>
public class Bullet : MonoBehaviour
{
	// Launch angle in radians.
	public float rot;
	public bool moveforward;
}
