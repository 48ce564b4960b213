using UnityEngine;

/// <summary>
/// Random idle: every few seconds plays one of anims at random, while playBrakeAnim is set.
/// </summary>
public class RandomAnimPlayer : MonoBehaviour
{
	public bool playBrakeAnim = true;
	public string[] anims;
	public float min_interval = 3f;
	public float max_interval = 7f;

	float timer;
	Animator animator;

	void Awake ()
	{
		animator = GetComponent<Animator> ();
		timer = Random.Range (min_interval, max_interval);
	}

	void Update ()
	{
		timer -= Time.deltaTime;
		if (timer > 0f)
			return;
		timer = Random.Range (min_interval, max_interval);
		if (playBrakeAnim)
			animator.Play (anims [Random.Range (0, anims.Length)]);
	}
}
