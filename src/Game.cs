using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game-scene flow: tutorial flag, shooting stage, enemies, music.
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

	void Awake ()
	{
		Instance = this;
	}

	// notWon: the run ended without winning the district or a best score.
	public void PlayResultMusic (bool notWon)
	{
	}

	public void CreateShootLevel (int shootLevel, PlayerTransformation transformation)
	{
	}

	public void ClearNearbyBacterias ()
	{
	}

	public void ActivateFlash ()
	{
	}
}
