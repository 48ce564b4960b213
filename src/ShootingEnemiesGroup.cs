using UnityEngine;

/// <summary>
/// A group of enemies of the shooting stage; current is the active group.
/// </summary>
public class ShootingEnemiesGroup : MonoBehaviour
{
	public static ShootingEnemiesGroup current;
}
