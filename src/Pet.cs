/*
 * Pet that circles a point 9 right of and 1.8 above the target and eases toward it each frame. It
 * hides if the target is inactive at start and registers with CollectibleManager.
 */
using UnityEngine;

public class Pet : MonoBehaviour
{
	public GameObject target;
	public ParticleSystem effect_coins;
	public float range;
	public float fun;
    private float fly_float_timer;

	void Start ()
	{
		if (!target.activeInHierarchy) {
			gameObject.SetActive (false);
		}

		CollectibleManager.Instance.pet = this;
	}

	public void Collect ()
	{
		effect_coins.Play ();
	}

	void Update ()
	{
		fly_float_timer += Time.deltaTime * 1.5f * fun;
		
		Vector3 target_pos = target.transform.position;
		target_pos.x += 9.0f;
		target_pos.y += 1.8f;

		// The x swing is 2/fun wide and speeds up as fun grows; the y swing is 2.3.
		target_pos.x += Mathf.Cos (fly_float_timer) * (1 / (fun / 2.0f));
		target_pos.y += Mathf.Sin (fly_float_timer) * 2.3f;

		Vector3 pos = transform.position;
		pos.x += (target_pos.x - transform.position.x) * Time.deltaTime * 3;
		pos.y += (target_pos.y - transform.position.y) * Time.deltaTime * 1.5f;

		transform.position = pos;
	}
}
