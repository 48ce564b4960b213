/*
 * Drives one hazard in a side-scrolling level, with the behaviour picked by the type field. Start
 * caches the transform, camera and player, and scales the gas timing by the player's speed. Update
 * then handles movement, police-car avoidance counting, fireball flight and the gas tube sequence,
 * all measured against the player's x position. The trigger callbacks decide whether contact kills
 * the player, bounces them, or destroys the enemy when the player is giant or flying. OnDestroy
 * stops this transform's DOTween tweens and reports the gas tubes as avoided.
 */
using UnityEngine;
using DG.Tweening;

public class Enemy : MonoBehaviour {

	public enum Enemies {
		ENEMY_NORMAL,
		ENEMY_SPIKES,
		ENEMY_BREAKABLE,
		ENEMY_FIREBALL,
		ENEMY_OBSTACLE,
		ENEMY_TUBES,
		ENEMY_ROOF_ITEM,
		GAS_CLOUD
	}

	private static readonly float fireball_speed = 4f;

	public Enemies type;
	public AnimationClip anm_spawn;
	public AnimationClip anm_idle;
	public AnimationClip anm_die;
	public Transform gfx_model;
	public GameObject kill_effect;
	public GameObject fireball_marker;
	public AudioClip sfx_fireball_warning;
	public AudioClip sfx_fireball_fire;
	public Transform fan_object_transform;
	public float rotation_speed;

	/// <summary>
	/// Length of the window after a hit. Start replaces a non-positive value with 0.05, so every
	/// hit leaves deadtimer positive.
	/// </summary>
	public float deadtime = 0.05f;
	/// <summary>
	/// Gas duration at player speed 10. Start divides it by speed/10, so at speed 20 two seconds
	/// becomes one.
	/// </summary>
	public float gas_time = 2f;

	public GameObject[] gas_effects;
	public Transform left_tube;
	public Transform right_tube;
	public GameObject[] tube_lights;

	public bool can_move;
	public bool looped = true;
	public Vector3 start_point;
	public Vector3 end_point;
	public float move_time = 1f;
	private bool move_started;

	private int state;
	private GameObject mark;
	private Player pl;
	private bool soundplayed;
	private bool canThrowGas;
	private bool tubesShowed;
	private bool isPoliceCar;
	private bool avoid;
	private float deadtimer;

	private float basespd;
	private Vector3 leftBorder;
	private Vector3 rightBorder;
	private float xLeft;
	private float xRight;
	private float beforeGasTime;

	private Transform cachedTransform;
	private Transform cameraTransform;
	private float playerSpeedCoef;

	// Use this for initialization
	void Start () {
		cachedTransform = transform;
		cameraTransform = Camera.main.transform;
		pl = Player.Instance;

		if (gfx_model == null) gfx_model = cachedTransform;

		if (deadtime <= 0) deadtime = 0.05f;

		// Tubes are detached from their parent and each tube is placed 1.5 units beyond a screen
		// edge, measured from the camera's x. This keeps them hidden until the slide-in in Update.
		if (type == Enemies.ENEMY_TUBES) {
			cachedTransform.parent = null;
			leftBorder = Camera.main.ViewportToWorldPoint(Vector3.zero);
			rightBorder = Camera.main.ViewportToWorldPoint(Vector3.right);
			xLeft = leftBorder.x - cameraTransform.position.x - 1.5f;
			xRight = rightBorder.x - cameraTransform.position.x + 1.5f;
			left_tube.transform.localPosition = new Vector3(xLeft, 0, 0);
			right_tube.transform.localPosition = new Vector3(xRight, 0, 0);
		}

		// All tube timings divide by this coefficient, so a faster player gets a shorter sequence.
		playerSpeedCoef = pl.speed/10f;
		gas_time /= playerSpeedCoef;
		isPoliceCar = name.ToLower().Contains("police");
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			// While deadtimer is positive, further contacts with this enemy are ignored.
			if (!pl.isDead && deadtimer <= 0) {
				// A giant or flying player destroys any enemy type on contact, and the player
				// takes no damage.
				if (pl.isGiant() || pl.isFly()) {
					if (kill_effect != null) {
						Instantiate(kill_effect, cachedTransform.position, Quaternion.identity);
					}
					// Clearing kill_effect means the effect can spawn only once, even if the
					// player touches the enemy again.
					kill_effect = null;
					deadtimer = deadtime;
					if (anm_die != null) {
						gfx_model.GetComponent<Animation>().CrossFade(anm_die.name);
					}
				} else {
					switch (type) {
					case Enemies.ENEMY_NORMAL:
						pl.EnemyJump();
						if (kill_effect != null) {
							Instantiate(kill_effect, cachedTransform.position, Quaternion.identity);
						}
						kill_effect = null;
						deadtimer = deadtime;
						if (anm_die != null) {
							gfx_model.GetComponent<Animation>().CrossFade(anm_die.name);
						}
						break;
					case Enemies.ENEMY_FIREBALL:
						if (kill_effect != null) {
							// The death animation and effect play only the first time, but the
							// player dies on every path through this case. Disabling the collider
							// stops any more triggers.
							deadtimer = 0.001f;
							if (anm_die != null) {
								gfx_model.GetComponent<Animation>().CrossFade(anm_die.name);
							}
							Instantiate(kill_effect, cachedTransform.position, Quaternion.identity);
							kill_effect = null;
						}
						pl.EnemyDead();
						GetComponent<Collider2D>().enabled = false;
						break;
					case Enemies.GAS_CLOUD:
						pl.EnemyDead();
						GetComponent<Collider2D>().enabled = false;
						break;
					case Enemies.ENEMY_SPIKES:
						if (name.ToLower().Contains("laser")) {
							pl.EnemyDead("laser");
						} else {
							pl.EnemyDead();
						}
						GetComponent<Collider2D>().enabled = false;
						break;
					case Enemies.ENEMY_ROOF_ITEM:
						// A hit on the player's front collider is fatal. Any other contact is
						// resolved by direction, using the offset from the item to the player.
						if (other.name == "front_collider") {
							pl.EnemyDead();
						} else {
							Vector2 v = other.transform.position - cachedTransform.position;
							ProcessRoofItemCollision(v); 
						}
						break;
					default:

						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only roof items keep acting while the player stays overlapped, so a player resting on one
	/// keeps being bounced.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			if (!pl.isDead && deadtimer <= 0) {
				switch (type) {
				case Enemies.ENEMY_ROOF_ITEM:
					if (other.name == "front_collider") {
						pl.EnemyDead();
					} else {
						Vector2 v = other.transform.position - cachedTransform.position;
						ProcessRoofItemCollision(v); 
					}
					break;
				}
			}
		}
	}

	void PlaySound(AudioClip clip) {
		if (clip != null) {
			GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// When the game is paused or in shooting mode, nothing moves, including tweens that have
		// not started yet.
		if (Time.timeScale == 0 || pl.shooting_mode) return;

		if (null != fan_object_transform && 0 != rotation_speed) {
			fan_object_transform.Rotate(Vector3.back, rotation_speed * Time.deltaTime);
		}

		if (can_move && !move_started) {
			// Movement starts once the enemy is at most 15 units ahead of the player.
			if (cachedTransform.position.x <= pl.cachedTransform.position.x + 15) {
				move_started = true;
				if (looped) {
					// Ping-pongs forever between the current local position and end_point.
					cachedTransform.DOLocalMove(end_point, move_time, false).SetLoops(-1, LoopType.Yoyo);
				}
				else {
					// One-shot movement runs 20 units on from where it is, along the start-to-end
					// direction, over 20 × move_time, giving the same speed per unit as the looped case.
					Vector3 dirVector = (end_point-start_point).normalized;
					dirVector *= 20;
					cachedTransform.DOLocalMove(cachedTransform.localPosition + dirVector, move_time*20, false);
				}
			}
		}

		if (isPoliceCar && !avoid && null != pl && !pl.isDead) {
			// Counted once, when the player is more than 10 units past the car. The avoid flag
			// stops repeat counts.
			if (pl.cachedTransform.position.x - 10 > cachedTransform.position.x) {
				ChallengeManager.Instance.AddAvoidPoliceCar();

				avoid = true;
			}
		}

		if (type == Enemies.ENEMY_FIREBALL) {
			Vector3 pos = cachedTransform.position;
			// The fireball activates within 25 units of the player. Once the marker has been used,
			// it keeps flying every frame.
			if (pos.x < (pl.cachedTransform.position.x+25) || fireball_marker == null) {
				
				if (fireball_marker != null) {
					PlaySound(sfx_fireball_warning);
					mark = Instantiate(fireball_marker, pos, Quaternion.identity) as GameObject;
					fireball_marker = null;
					
					// On the activation frame the fireball jumps forward by the player's speed
					// plus 2. Its base speed is latched here.
					pos.x += pl.speed + fireball_speed/2;
					basespd = pl.strspeed + pl.speedup;
				}
				if (!soundplayed) {
					soundplayed = true;
					PlaySound(sfx_fireball_fire);
				}
				if (fireball_marker == null) {
					// Leftward speed is 4 + basespd - 9. For example, with basespd 12 it moves 7
					// units per second.
					pos.x -= (fireball_speed + basespd - 9)*Time.deltaTime;
				}

				cachedTransform.position = pos;
				if (mark != null) {
					if (pos.x < pl.cachedTransform.position.x) {
						mark = null;
					}
				}
			}
		}

		if (type == Enemies.ENEMY_TUBES) {
			Vector3 pos = cachedTransform.position;
			// With no marker assigned, the sequence starts at once rather than waiting until the
			// player is within 30 units.
			if (pos.x < (pl.cachedTransform.position.x+30) || fireball_marker == null) {
				
				if (!tubesShowed && gas_time > 0) {
					tubesShowed = true;



					// The tubes slide 2.2 units inward from their hidden positions, over 1/coef
					// seconds.
					xLeft += 2.2f;
					xRight -= 2.2f;
					left_tube.DOLocalMoveX(xLeft, 1.0f / playerSpeedCoef, false);
					right_tube.DOLocalMoveX(xRight, 1.0f / playerSpeedCoef, false);
				}

				if (!canThrowGas) {
					// A warm-up of 1.5/coef seconds comes before the gas. During it the lights
					// toggle on every 25th frame.
					if (beforeGasTime < 1.5f / playerSpeedCoef) {
						beforeGasTime += Time.deltaTime;
						if (Time.frameCount % 25 == 0) {
							BlinkTubesLights();
						}
					} else {
						canThrowGas = true;
						beforeGasTime = 0;
					}
				}

				if (fireball_marker != null) {
					if (PlayerPrefsM.sound > 0) PlaySound(sfx_fireball_warning);
					mark = Instantiate(fireball_marker, cachedTransform.position, Quaternion.identity) as GameObject;
					mark.transform.parent = transform;
					fireball_marker = null;
				}

				// The whole rig is pinned 7 units ahead of the player every frame, so it travels
				// with the player.
				pos.x = pl.cachedTransform.position.x + 7;
				cachedTransform.position = pos;
				if (mark != null) {
					if (pos.x < pl.cachedTransform.position.x) {
						mark = null;
					}
				}

				if (canThrowGas) {
					if (gas_time > 0) {
						BlinkTubesLights(true);

						gas_time -= Time.deltaTime; 
						// Puffs spawn every 10th frame, but stop once under 0.5/coef seconds of
						// gas remain, so the last puffs can clear.
						if (Time.frameCount%10 == 0 && gas_time > 0.5f / playerSpeedCoef) {
							// Random.Range with ints excludes the upper bound, so indices 0 to 2
							// are used and gas_effects needs at least three entries. Each puff
							// drifts across to 3 units past the opposite tube.
							GameObject effect = Instantiate(gas_effects[Random.Range(0, 3)], left_tube.transform.position, Quaternion.identity) as GameObject;
							effect.transform.parent = cachedTransform;
							effect.transform.DOLocalMoveX(xRight + 3, 1.5f / playerSpeedCoef, false);
							effect.transform.DOLocalMoveY(Random.Range(effect.transform.localPosition.y - 0.3f, effect.transform.localPosition.y + 0.3f), 0.25f, false);
							effect.transform.DOScale(Vector3.one, 0.5f / playerSpeedCoef);
							effect.transform.DOLocalRotate(new Vector3(0, 0, Random.Range(-179f, 179f)), 0.5f / playerSpeedCoef);
							Destroy(effect, 1.6f);
							
							effect = Instantiate(gas_effects[Random.Range(0, 3)], right_tube.transform.position, Quaternion.identity) as GameObject;
							effect.transform.parent = cachedTransform;
							effect.transform.DOLocalMoveX(xLeft - 3, 1.5f / playerSpeedCoef, false);							
							effect.transform.DOLocalMoveY(Random.Range(effect.transform.localPosition.y - 0.3f, effect.transform.localPosition.y + 0.3f), 0.25f, false);
							effect.transform.DOScale(Vector3.one, 0.5f / playerSpeedCoef);
							effect.transform.DOLocalRotate(new Vector3(0, 0, Random.Range(-179f, 179f)), 0.5f / playerSpeedCoef);
							Destroy(effect, 1.6f);							
						}

					} else {
						// First frame after the gas ends: the tubes retract 3 units. On later
						// frames the object is destroyed after one second.
						if (tubesShowed) {
							tubesShowed = false;
							BlinkTubesLights();
														
							xLeft -= 3f;
							xRight += 3f;
							left_tube.DOLocalMoveX(xLeft, 1.0f / playerSpeedCoef, false);
							right_tube.DOLocalMoveX(xRight, 1.0f / playerSpeedCoef, false);
						} else {
							Destroy (gameObject, 1);
						}
						return;
					}
				}
			}
		}
	}

	private void ProcessRoofItemCollision(Vector2 v) {
		// The angle is measured from straight up to the item-to-player vector. A player directly
		// above gives 0° and a bounce of 15, while one level with the item gives 90° and a push of
		// -5.
		float angle = Vector2.Angle(v, Vector2.up);
		if (angle < 60f) {
			pl.ForceJump(15);
		} else {
			pl.ForceJump(-5);
		}
	}

	/// <summary>
	/// With no argument, each light flips its own state, which gives the blinking. With true, all
	/// lights are forced on.
	/// </summary>
	private void BlinkTubesLights(bool activate = false) {
		for (int i = 0; i < tube_lights.Length; ++i) {
			if (activate) {
				tube_lights[i].SetActive(true);
			} else {
				tube_lights[i].SetActive(!tube_lights[i].activeSelf);
			}
		}
	}

	void OnDestroy() {
		// Stops tweens on this transform, such as the looped movement, so they don't keep running
		// after it is destroyed. Tubes count as avoided however they are destroyed.
		cachedTransform.DOKill();

		if (type == Enemies.ENEMY_TUBES) {
			ChallengeManager.Instance.AddAvoidSmokingPipes();
		}
	}
}
