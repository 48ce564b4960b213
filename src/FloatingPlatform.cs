using UnityEngine;

/// <summary>
/// A one-way platform. It stays a trigger until the player lands from above, then turns solid and
/// keeps the player grounded. After disappear_timer seconds it plays its effect and sound and
/// destroys itself.
/// </summary>
public class FloatingPlatform : MonoBehaviour {
	
	public ParticleSystem giant_destroy;
	public ParticleSystem disappear_destroy;
	public float disappear_timer;
	
	public AudioClip sfx_disappear;

	private float dp_timer;
	private Player pl;

	private bool act;
	private bool particled;

	private float exit_timer;

	private void Start() {
		pl = Player.Instance;
		GetComponent<Collider2D>().isTrigger = true;
	}

	private void Update() {
		if ( dp_timer > 0f ) {
			dp_timer -= Time.deltaTime;
			if ( dp_timer <= 0f && !particled ) {
				if (disappear_destroy != null) disappear_destroy.Play();
				particled = true;
				
				if (sfx_disappear != null) {
					GetComponent<AudioSource>().PlayOneShot(sfx_disappear);
				}
				transform.GetChild(0).GetComponent<Renderer>().enabled = false;
				GetComponent<Collider2D>().isTrigger = true;
				// The collider and this script stop now, so the hidden platform neither catches nor
				// holds the player while its sound and effect play out before the destroy.
				GetComponent<Collider2D>().enabled = false;
				enabled = false;
				// Rewriting the player's grounded state once more keeps the player from dropping in
				// the frame the platform goes.
				act = true;
				
				Destroy(gameObject, 2f);
			}
		}
		
		if ( exit_timer > 0f ) {
			exit_timer -= Time.deltaTime;
			// Once 0.15 s pass with no collision contact, the platform becomes passable again.
			if ( exit_timer <= 0f ) {
				act = false;
				GetComponent<Collider2D>().isTrigger = true;
			}
		}
		
		if ( act ) {
			// ground_timer is set to 0.15 on every frame while act is true.
			pl.isGrounded = true;
			pl.ground_timer = 0.15f;
		}
	}

	private void OnTriggerEnter2D( Collider2D other ) {
		if (other.gameObject == pl.gameObject) {
		if ( pl.body.velocity.y <= 0.0f ) {
		// The player must be falling or still, and more than 0.5 units above the platform's pivot,
		// so jumping up through it does not catch.
		if ( pl.cachedTransform.position.y - 0.5f > transform.position.y ) {
			act = true;
			exit_timer = 0.15f;
			dp_timer = disappear_timer;
			
			GetComponent<Collider2D>().isTrigger = false;
			
			pl.isGrounded = true;
			pl.ground_timer = 0.15f;
		}
		}
		}
	}
	
	private void OnCollisionStay2D( Collision2D coll ) {
		exit_timer = 0.15f;
	}
	
	private void OnTriggerExit2D( Collider2D other ) {
		if (other.gameObject == pl.gameObject) {
			act = false;
			exit_timer = 0.15f;
		}
	} 

	private void OnCollisionExit2D( Collision2D other ) {
		if (other.gameObject == pl.gameObject) {
			act = false;
			exit_timer = 0.15f;
		}
	}
}
