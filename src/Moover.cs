using UnityEngine;

/// <summary>
/// Moves the object each frame by its velocity, plus the player's speed on x when the flag is set.
/// </summary>
public class Moover : MonoBehaviour
{
	public Vector3 velocity;
	public bool AddPlayerVelocityToo;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 v = velocity;
		if (AddPlayerVelocityToo) {
			v.x += Player.Instance.speed;
		}

		transform.position += v * Time.deltaTime;
	}
}
