/*
 * Drives the one player character of a side-scrolling runner that has two modes. In the normal
 * run, a jetpack-style vehicle climbs and falls under hand-tuned vertical physics. In shooting
 * mode, play moves 1000 units up and adds lives, weapon power-ups and a boss. Awake registers the
 * static Instance and counts sessions; Start picks the vehicle, reads upgrade levels and calls
 * SwitchGameMode. FixedUpdate runs JetpackFixedUpdate and TestJam each physics step, and Update
 * runs FixedUpdateBase each frame, which ticks power-up timers, sets horizontal speed, drives
 * animation and, in shooting mode, calls FixedUpdateShooting. Pickups, collisions and hits arrive
 * through public methods that set timers and flags, and the per-frame code then acts on them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Top y the player is clamped to in JetpackFixedUpdate, after adding the shooting offset and
    /// TOP_OFFSET: 5.1 - 0.2 = 4.9 in the run and 1004.9 in shooting mode.
    /// </summary>
    const float CAMERA_BOUNDARY = 5.1f;

	/// <summary>
	/// Points that Pickup passes to PickupCoin for each coin kind; they go straight into score.
	/// </summary>
	public static readonly int BRONZE_COIN_SCORE = 1;
	public static readonly int SILVER_COIN_SCORE = 2;
	public static readonly int GOLD_COIN_SCORE = 5;
	public static readonly int GOLD_HOLE_COIN_SCORE = 10;
	public static readonly int EXTRA_COIN_SCORE = 20;

	/// <summary>
	/// Larger values for the coin kinds picked up through the FLY_* collectable types.
	/// </summary>
	public static readonly int FLY_SILVER_COIN_SCORE = 30;
	public static readonly int FLY_GOLD_COIN_SCORE = 50;
	public static readonly int FLY_BIG_COIN_SCORE = 100;
    /// <summary>
    /// Power-up durations in seconds. Each Launch method adds the matching modify_* bonus read from
    /// PlayerPrefs in Start.
    /// </summary>
    public static readonly float TIMER_MAGNET = 5;
    public static readonly float TIMER_GIANT = 5;
    public static readonly float TIMER_FLY = 2;
    /// <summary>
    /// LaunchShield and LaunchSuperShield add 99999 on top of this, so in practice a shield ends
    /// only when a hit cuts its timer to 1 second.
    /// </summary>
    public static readonly float TIMER_SHIELD = 20;
	public static readonly float GLIDE_LIMIT = 0.5f;
    public static readonly float COINMETER_LIMIT = 8000.0f;
    /// <summary>
    /// Shooting mode puts the player and camera this far above the run area, and every vertical
    /// bound checked in that mode is shifted by the same amount.
    /// </summary>
    public static readonly float SHOOT_OFFSET_Y = 1000.0f;
    /// <summary>
    /// Starting y for both death landing points in PlayDeadAnim; it is kept only until a roof
    /// collider is found or the fallback ground height replaces it.
    /// </summary>
    public static readonly float DEATH_DEFAULT_OFFSET_Y = -100.0f;

    /// <summary>
    /// Lowers the ceiling used by the clamp and by the top-to-bottom loop trigger.
    /// </summary>
    static readonly float TOP_OFFSET = -0.2f;

    /// <summary>
    /// Active vehicle kind. Start passes the inspector value to SwitchControlType, and
    /// JetpackFixedUpdate branches on it every physics step.
    /// </summary>
    public CONTROL_TYPES ctrl_type;
    /// <summary>
    /// Counted down by fixedDeltaTime in JetpackFixedUpdate; while above zero, input is discarded
    /// and no vertical physics is applied.
    /// </summary>
    private float controlblock; // время, когда будет невозможно воспользоваться кнопками

	/// <summary>
	/// Per-vehicle model, particle effects and movement tuning. JetpackFixedUpdate reads the values
	/// of ctrl_current every physics step, so editing them changes how that vehicle handles right
	/// away.
	/// </summary>
	[System.Serializable]
	public class ControlType
	{
		public GameObject gfx_model;
        public ParticleSystem[] effect_propulsors;
        public ParticleSystem[] effect_launchpropulsors;

		/// <summary>
		/// Added to vertical velocity once per physics step, without time scaling; a negative value
		/// pulls down. The UFO switches its sign to move between floor and ceiling.
		/// </summary>
		public float jet_gravity = -0.35f;
		/// <summary>
		/// Fraction of vertical velocity removed per second, applied after gravity each step.
		/// </summary>
		public float jet_damping = 2.45f;
		public float jet_force = 60.0f;
        /// <summary>
        /// Multiplier on the extra boost thrust that the jetpack gets while the boost input is held
        /// and launchtime remains.
        /// </summary>
        public float jet_launchforce = 10.0f;
		/// <summary>
		/// Copied into strspeed by SwitchControlType; that is the base horizontal speed before
		/// distance-based speedup.
		/// </summary>
		public float jet_forwardspeed = 10.0f;
		public float jet_supermodespeed = 13.0f;
		/// <summary>
		/// Horizontal speed that replaces the normal speed while the fly timer runs in the run
		/// mode.
		/// </summary>
		public float jet_flyspeed = 50.0f;
	}

	/// <summary>
	/// Each value selects one ControlType field in SwitchControlType.
	/// </summary>
	public enum CONTROL_TYPES
	{
		CONTROL_JETPACK = 0,
        CONTROL_STEALTH,
		CONTROL_UFO,
		CONTROL_HELI,
		CONTROL_ROCKET,
        CONTROL_HUGE_ROBOT
	};
	public ControlType ctrl_Jetpack;
    public ControlType ctrl_Stealth;
    public ControlType ctrl_UFO;
	public ControlType ctrl_Heli;
	public ControlType ctrl_Rocket;
    public ControlType ctrl_Robot;
	/// <summary>
	/// Set only by SwitchControlType; Start clears it first so the first switch has nothing to
	/// hide.
	/// </summary>
	[HideInInspector]
	public ControlType ctrl_current;

    /// <summary>
    /// Wired to HUD buttons by Start and SwitchGameMode; JetpackFixedUpdate reads the jetpack pair
    /// when no gamepad is connected.
    /// </summary>
    [HideInInspector]
    public GameButton gamebutton_jetpack_left;
    [HideInInspector]
    public GameButton gamebutton_jetpack_right;
    [HideInInspector]
    public GameButton gamebutton_shoot_left;
    [HideInInspector]
    public GameButton gamebutton_shoot_right;
    [HideInInspector]
    public GameButton gamebutton_up;
    [HideInInspector]
    public GameButton gamebutton_down;
    [HideInInspector]
    public GameButton gamebutton_Switch;
    
    public Sprite[] bullet_type_spr;
    public GameObject object_flysound;
    public GameObject[] prefab_flycoins;
    public GameObject gfx_model;
	public GameObject gfx_shield;
    public GameObject gfx_supershield;
    public GameObject gfx_shootingshield;
    public GameObject gfx_magnet_effect;
    public GameObject[] gfx_faces;
    public GameObject helmet;
    public GameObject weapon;
    public GameObject[] death_explosion_particles;

	/// <summary>
	/// Raised by PickupCoin and AddBonusScore; FixedUpdateBase reports each frame's increase to the
	/// mission manager.
	/// </summary>
	[HideInInspector]
	public int score;
    /// <summary>
    /// Horizontal distance from strx, rewritten each frame near the end of FixedUpdateBase.
    /// </summary>
    [HideInInspector]
    public float distance;

	public bool shooting_mode;

	/// <summary>
	/// Both arrays are indexed by bullet_type, which ranges from 0 to 2, so each needs three
	/// entries once weapon power-ups are picked up.
	/// </summary>
	public GameObject[] prefab_bullets;
	public float[] RateOfFire;

    public float shooting_updown_speed = 7;

	public Transform[] launcherpos;

	/// <summary>
	/// When one_time_sfx is true for a bullet type, its fire sound plays once when that type
	/// becomes active; otherwise ShootBullets plays it with every volley.
	/// </summary>
	public AudioClip[] sfx_fire;
    public bool[] one_time_sfx;
    public GameObject[] fireeffect;

	public AnimationClip anm_run;
    public AnimationClip anm_enemy_dead;
    public AnimationClip anm_fly;
    public AnimationClip anm_knock;
    public AnimationClip anm_shoot_fly;
    public AnimationClip anm_shoot_up;
    public AnimationClip anm_shoot_down;
    public AnimationClip anm_shoot_die;
    public AnimationClip anm_shoot_finaldie;
    public AnimationClip anm_shoot_w3_fly;
    public AnimationClip anm_shoot_w3_up;
    public AnimationClip anm_shoot_w3_down;
    public AnimationClip anm_shoot_hurray;

	public AudioClip end_shooting;
	public AudioClip end_jetpack;
	public AudioClip sfx_giant_step;
	public AudioClip sfx_giant_land;
	public AudioClip sfx_coin_pickup_bronze;
	public AudioClip sfx_coin_pickup_silver;
	public AudioClip sfx_coin_pickup_gold_hole;
	public AudioClip sfx_coin_pickup_gold;
	public AudioClip sfx_coin_pickup_extra;
	public AudioClip sfx_coin_pickup_fly;
	public AudioClip sfx_coin_bonus;
	public AudioClip sfx_dead_knock;
	public AudioClip sfx_dead_by_enemy;
	public AudioClip sfx_dead_fallout;
	public AudioClip sfx_knock;
	public AudioClip sfx_enemy_kill;
	public AudioClip sfx_jump_single;
    public AudioClip sfx_supermode;
    public AudioClip sfx_powerup_magnet;
    public AudioClip sfx_powerup_giant;
    public AudioClip sfx_powerup_fly;
    public AudioClip sfx_powerup_shield;
    public AudioClip sfx_teleport;
    public AudioClip sfx_slide;
    public AudioClip[] sfx_say_good;
    public AudioClip sfx_say_boss;
    public AudioClip[] sfx_say_dead;
    public AudioClip sfx_hurray;

    public AudioClip sfx_lost_shield;
    public AudioClip sfx_lost_supershield;
    public AudioClip sfx_lost_shootshield;

	public GameObject osfx_slideloop;
    
	public ParticleSystem effect_giant;
	public ParticleSystem effect_coins;
	public ParticleSystem effect_fly;
	public ParticleSystem effect_run;
	public ParticleSystem effect_jump_single;
	public ParticleSystem effect_land;
    public ParticleSystem effect_slide;
    public ParticleSystem effect_lost_shield;
    public ParticleSystem effect_lost_supershield;
    public ParticleSystem effect_lost_shootshield;

	public float jump_single;
	/// <summary>
	/// Upward velocity set by EnemyJump when bouncing off an enemy.
	/// </summary>
	public float jump_enemy;
    
    [HideInInspector]
    public float speed;

    /// <summary>
    /// jump_pressed is OR-accumulated and cleared at the end of each JetpackFixedUpdate, so one tap
    /// is seen by exactly one physics step; jump_hold is re-read every step.
    /// </summary>
    private bool jump_hold;
    private bool jump_pressed;

    private int prev_bullet_type;
    private float shoot_dead_breaktime;

    /// <summary>
    /// Power-up timers in seconds, counted down by FixedUpdateBase; any value above zero means
    /// active.
    /// </summary>
    private float timer_magnet;
    private float timer_giant;
    public float timer_fly;
    private float timer_shield;
    private float timer_shooting_shield;
    private float timer_supershield;
    /// <summary>
    /// While above zero, EnemyBulletHit ignores hits; FixedUpdateBase counts it down.
    /// </summary>
    [HideInInspector]
    public float timer_invurable;

    /// <summary>
    /// Counted in frames rather than seconds, because UpdateTeleport subtracts 1 per frame.
    /// </summary>
    public int timer_teleport;
    
    [HideInInspector]
    public bool isGrounded;
    [HideInInspector]
    public bool isGameEnded;
    /// <summary>
    /// Landing sets it to 99999 and leaving the ground sets it to 0 or 0.15. isGrounded follows
    /// ground_timer &gt; 0, so walking off an edge keeps the player grounded for 0.15 s.
    /// </summary>
    [HideInInspector]
    public float ground_timer;
    private bool glide_allow;
    [HideInInspector]
    public string anm;
    private GameObject groundedOn;

	/// <summary>
	/// Start x. Distance and the speedup step count are measured from it.
	/// </summary>
	private float strx;
    [HideInInspector]
    public float prevx;
	[HideInInspector]
	public float delta;
	/// <summary>
	/// Seconds the player has moved less than the expected distance per step; TestJam kills the
	/// player once it passes stuck_time.
	/// </summary>
	[HideInInspector]
	public float jamtime;
	[HideInInspector]
	public float strspeed;
    /// <summary>
    /// Current scale factor, between 1 and 1.8, driven by the giant timer.
    /// </summary>
    private float size;
    private string newanim;

    /// <summary>
    /// Footstep phase: 0 waits for the first step of the run cycle, 1 waits for the second, and 2
    /// is set while not running so stepping starts over.
    /// </summary>
    private int stepcnt;

    [HideInInspector]
    public int speedup;
    /// <summary>
    /// Set when a blink effect has touched the colour, so FixedUpdateBase restores white once.
    /// </summary>
    private bool basecolor;
    
    private System.Collections.Generic.List<SpriteRenderer> plsprites;

	/// <summary>
	/// Upgrade level times 0.5 seconds, added to the matching power-up duration; level 3 adds 1.5
	/// s.
	/// </summary>
	private float modify_giant;
	private float modify_magnet;
	private float modify_fly;
	private float modify_shield;

	MissionManager ms;

	/// <summary>
	/// 0 in the run; shooting mode starts with 1 after a transformation coin and with 3 otherwise.
	/// </summary>
	[HideInInspector]
	public int lives;
    /// <summary>
    /// Seconds of weapon 2 and weapon 3 left; pickups add to them and FixedUpdateShooting spends
    /// them.
    /// </summary>
    private float time_weapon2;
    private float time_weapon3;
    
	/// <summary>
	/// Debounce for ShootBooster, counted down in Update.
	/// </summary>
	private float shoot_booster_delay;
	/// <summary>
	/// Counted down while alive and not flying; ShootBullets fires when it drops below zero and
	/// then adds the fire interval.
	/// </summary>
	private float shottimer;
	/// <summary>
	/// Round-robin index into launcherpos, advanced after each ShootBullets volley.
	/// </summary>
	private int launcherpos_cnt;
	private int bullet_type;
	/// <summary>
	/// Rotates through the spread angles of multi-bullet volleys.
	/// </summary>
	private int bullet_cnt;
    [SerializeField]
    private Transform stealth_arrow;
    /// <summary>
    /// stealth_arrow_timer drives the aim swing while idle; stealth_timer is the seconds left in a
    /// stealth dash.
    /// </summary>
    private float stealth_arrow_timer;
    private float stealth_timer;
    public SpriteRenderer[] stealth_items;

	/// <summary>
	/// When set, FixedUpdateBase zeroes velocity and skips the rest of the frame;
	/// ShowEndFinalShooting sets it after a shooting finale.
	/// </summary>
	[HideInInspector]
	public bool menumode; 
	[HideInInspector]
	public int bonus;
    [HideInInspector]
    public Rigidbody2D body;
    /// <summary>
    /// Run-mode position saved on entering shooting mode and restored on leaving it.
    /// </summary>
    private Vector3 oldpos;

    /// <summary>
    /// Set by the first booster shot of the session; afterwards meters no longer count toward the
    /// no-shot distance mission.
    /// </summary>
    private bool was_shot;

    /// <summary>
    /// Set in Awake, so the most recently woken Player is the one other code reaches.
    /// </summary>
    public static Player Instance;

    [HideInInspector]
    public bool smallshake;
    [HideInInspector]
    public bool bigshake;
    [HideInInspector]
    public bool isDead;

    [HideInInspector]
    public float dontshowflyshop;
    [HideInInspector]
    public bool game_running;

    [HideInInspector]
    public Transform cachedTransform;

    /// <summary>
    /// Second death landing point, computed in PlayDeadAnim beside deathAnimPos and at least as far
    /// right as it.
    /// </summary>
    [HideInInspector]
    public Vector3 parachuteDeathAnimPos;
    private Vector3 deathAnimPos;
    private Transform cameraTransform;
    /// <summary>
    /// defscale with y negated; the UFO model shows it while its gravity points up.
    /// </summary>
    private Vector3 yflip;

    /// <summary>
    /// True while the run-mode jetpack wraps from the top of the screen back to the bottom;
    /// colliders stay off for the whole wrap.
    /// </summary>
    private bool isLoopFromTopToBottom;

    private PolygonCollider2D playerCollider;
    private BoxCollider2D playerFrontCollider;

    public bool shouldStopInTutorial = false;

    private Animator animator;

    private Vector3 defscale;

    [HideInInspector]
    public bool bossactive;

    [HideInInspector]
    public float timer_dead;

    [HideInInspector]
    public float coinmeter;

    /// <summary>
    /// Raised by EnemyJump and AddBonusScore; this class never lowers them.
    /// </summary>
    [HideInInspector]
    public bool bonus_GREAT;
    [HideInInspector]
    public bool bonus_SUPER;
    [HideInInspector]
    public bool bonus_PERFECT;

    /// <summary>
    /// Bonus groups collected, used to pick the GREAT, PERFECT or voice reactions in AddBonusScore.
    /// </summary>
    private int coingroup_cnt;
    private int enemy_cnt;
    /// <summary>
    /// Values seen last frame, so FixedUpdateBase reports only the change to the mission manager.
    /// </summary>
    private int prev_score;
    private int prev_meter;

    [HideInInspector]
    public int bonus_group;
    [HideInInspector]
    public bool effect_speedup;

    [HideInInspector]
    public bool haveSecondChance;

    private int bacteriasForShootingJet;

    /// <summary>
    /// Для смены уровней.
    /// </summary>
    private int currentLvl;

    private int collected_dishes;

    [HideInInspector]
    public bool bossdown;
    [HideInInspector]
    public bool bosswilldown;

    [HideInInspector]
    public PlayerTransformation currentTransformation;
    [HideInInspector]
    public bool lost_final_shooting;

    /// <summary>
    /// Boost reserve between 0 and 0.5: drained while boosting and refilled at 0.5 per second
    /// otherwise.
    /// </summary>
    private float launchtime;

    public float startdash_multipler = 1.0f;

    /// <summary>
    /// Seconds stuck before TestJam kills the player; Start resets it to 1.5.
    /// </summary>
    public float stuck_time = 1.5f;

    /// <summary>
    /// Booster shots left; Start overwrites the initial value from PlayerPrefs.
    /// </summary>
    private int shoots = 5;

    public int CurrentLvl
    {
        get
        {
            return currentLvl;
        }
    }

    /// <summary>
    /// In shooting mode only the shooting shield counts, and in the run only the shield or
    /// supershield does; a run shield timer left over during shooting reports false.
    /// </summary>
    public bool isShield()
    {
        return (timer_shield > 0 || timer_supershield > 0) && !shooting_mode
            || timer_shooting_shield > 0 && shooting_mode;
    }

    /// <summary>
    /// A teleport also counts as flying, so EnemyDead ignores hits during it.
    /// </summary>
    public bool isFly()
    {
        return timer_fly > 0 || timer_teleport > 0;
    }
    /// <summary>
    /// Flying brings magnet behaviour with it, except while a teleport is running.
    /// </summary>
    public bool isMagnet()
    {
        return (timer_magnet > 0 || timer_fly > 0) && !(timer_teleport > 0);
    }
    public bool isGiant()
    {
        return timer_giant > 0;
    }

    /// <summary>
    /// Called with pause false when the app resumes; it opens the pause menu if play has started,
    /// the pause button is shown, the player is alive and the game is not already paused.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause && game_running)
        {
            if (Hud.Instance.btn_pause.activeInHierarchy && !isDead && !Hud.Instance.isPause())
            {
                Hud.Instance.Pause();
            }
        }
    }

    void Awake()
    {
        // The fly loop starts silent; FixedUpdateBase fades it in and out with the fly timer.
        object_flysound.GetComponent<AudioSource>().volume = 0.0f;

        // Removes the clone suffix so the name matches the PlayerPrefs keys built in Start, such
        // as name + "_prop_giant".
        name = name.Replace("(Clone)", string.Empty);
        
        Instance = this;

        cameraTransform = Camera.main.transform;
        cachedTransform = transform;

        playerCollider = GetComponent<PolygonCollider2D>();
        playerFrontCollider = GetComponentInChildren<BoxCollider2D>();
        
        haveSecondChance = false;

        // The level number is the loaded scene name with a fixed prefix removed; int.Parse throws
        // if anything other than digits remains.
        currentLvl = int.Parse(Application.loadedLevelName.Replace("game_garfield_district_", string.Empty));

        was_shot = false;

        // Counts sessions until the player has rated. The prompt flag is set when (games - 6) % 3
        // is 0, which holds at sessions 6, 9 and 12, and also at session 3 because C# gives -3 % 3
        // == 0.
        if (PlayerPrefs.GetInt("rated") != 1)
        {
            int games = PlayerPrefs.GetInt("game_sessions") + 1;
            PlayerPrefs.SetInt("game_sessions", games);
            if ((games - 6) % 3 == 0)
            {
                PlayerPrefsM.setInt("show_rate_me", 1);
            }
        }
        PlayerPrefs.Save();

        System.GC.Collect();
    }

    /// <summary>
    /// Hides the previous vehicle's model and effects and restores its parent scale, which the UFO
    /// may have flipped. Then it shows the chosen vehicle and re-reads strspeed and the Animator
    /// from it. blocktime becomes controlblock, so input is ignored briefly after every switch.
    /// </summary>
    public void SwitchControlType(
        CONTROL_TYPES ct,
        float blocktime)
    {
        controlblock = blocktime;

        ctrl_type = ct;

        if (ctrl_current != null)
        {
            ctrl_current.gfx_model.transform.parent.localScale = defscale;

            ctrl_current.gfx_model.SetActive(false);
            for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
            {
                ctrl_current.effect_propulsors[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
            {
                ctrl_current.effect_launchpropulsors[i].gameObject.SetActive(false);
            }
        }
        // The aim arrow is hidden for every vehicle and shown again only by the stealth case.
        stealth_arrow.gameObject.SetActive(false);

        switch (ct)
        {
            case CONTROL_TYPES.CONTROL_JETPACK:
                ctrl_current = ctrl_Jetpack;
                break;
            case CONTROL_TYPES.CONTROL_STEALTH:
                ctrl_current = ctrl_Stealth;
                stealth_arrow_timer = 0;
                stealth_arrow.gameObject.SetActive(true);
                break;
            case CONTROL_TYPES.CONTROL_UFO:
                ctrl_current = ctrl_UFO;
                ctrl_current.gfx_model.transform.parent.localScale = yflip;
                // The UFO always starts with gravity positive and its model flipped; a jump press
                // then toggles both in JetpackFixedUpdate.
                if (ctrl_current.jet_gravity < 0)
                {
                    ctrl_current.jet_gravity *= -1;
                }
                break;
            case CONTROL_TYPES.CONTROL_HELI:
                ctrl_current = ctrl_Heli;
                break;
			case CONTROL_TYPES.CONTROL_ROCKET:
				ctrl_current = ctrl_Rocket;
                break;
            case CONTROL_TYPES.CONTROL_HUGE_ROBOT:
                ctrl_current = ctrl_Rocket; // temp
                break;
        }
		ctrl_current.gfx_model.SetActive(true);
        for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
        {
            ctrl_current.effect_propulsors[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
        {
            ctrl_current.effect_launchpropulsors[i].gameObject.SetActive(true);
        }

		// Base forward speed for FixedUpdateBase; the distance speedup is added to it.
		strspeed = ctrl_current.jet_forwardspeed;
		animator = ctrl_current.gfx_model.GetComponent<Animator>();
	}


    /// <summary>
    /// Ten frames of teleport: UpdateTeleport moves the player 40 units on each frame while the
    /// count is above 5, which happens at 10, 9, 8, 7 and 6, so the player moves 200 units in
    /// total.
    /// </summary>
    public void LaunchTeleport()
    {
        isGrounded = false;
        timer_teleport = 10;

        PlaySound(sfx_teleport);
    }

	void LaunchGiantMode()
    {
        // Overwrites rather than extends: with upgrade level 2, a new pickup always sets 5 + 1 = 6
        // seconds.
        timer_giant = TIMER_GIANT + modify_giant;
        PlaySound(sfx_powerup_giant);
    }

    public void LaunchFlyMode()
    {
        isGrounded = false;

        // Only raises the timer, so a pickup never cuts short a longer fly that is already
        // running.
        if (timer_fly < TIMER_FLY + modify_fly)
        {
            timer_fly = TIMER_FLY + modify_fly;
        }
        PlaySound(sfx_powerup_fly);
    }

    /// <summary>
    /// Plays through the source's clip instead of PlayOneShot, so StopSound in PlayDeadAnim pauses
    /// this sound and clears the clip.
    /// </summary>
    void LaunchMagnet()
    {
        timer_magnet = TIMER_MAGNET + modify_magnet;
        GetComponent<AudioSource>().clip = sfx_powerup_magnet;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Chooses the shield graphic and timer for the current mode; the extra 99999 keeps the shield
    /// up until a hit drops it to 1 second, after which it blinks out.
    /// </summary>
    public void LaunchShield()
    {
        if (shooting_mode)
            gfx_shootingshield.SetActive(true);
        else
            gfx_shield.SetActive(true);

        if (shooting_mode)
            timer_shooting_shield = TIMER_SHIELD + modify_shield + 99999;
        else
            timer_shield = TIMER_SHIELD + modify_shield + 99999;

        PlaySound(sfx_powerup_shield);
    }

    /// <summary>
    /// The timer is set only outside shooting mode; in shooting mode this call only swaps the
    /// graphics.
    /// </summary>
    void LaunchSuperShield()
    {
        gfx_supershield.SetActive(true);
        gfx_shield.SetActive(false);
        if (!shooting_mode)
        {
            timer_supershield = TIMER_SHIELD + modify_shield + 99999;
        }
    }

    /// <summary>
    /// Durations add up, so two pickups of 5 s give 10 s of the weapon.
    /// </summary>
    void UseWeapon2(float time)
    {
        time_weapon2 += time;
    }

    void UseWeapon3(float time)
    {
        time_weapon3 += time;
    }

    /// <summary>
    /// Ignored while dead. Only the five run power-ups report to the mission manager; the weapon
    /// pickups pass their param as seconds of use.
    /// </summary>
    public void Pickup(Collectible.Collectables type, float param)
    {
		if (isDead)
        {
			return;
        }

		switch(type)
        {
            case global::Collectible.Collectables.COIN_BRONZE:
                PickupCoin(BRONZE_COIN_SCORE);
                PlaySound(sfx_coin_pickup_bronze);
                break;
            case global::Collectible.Collectables.COIN_SILVER:
                PickupCoin(SILVER_COIN_SCORE);
                PlaySound(sfx_coin_pickup_silver);
                break;
            case global::Collectible.Collectables.COIN_GOLD:
                PickupCoin(GOLD_COIN_SCORE);
                PlaySound(sfx_coin_pickup_gold);
                break;
            case global::Collectible.Collectables.COIN_GOLD_HOLE:
                PickupCoin(GOLD_HOLE_COIN_SCORE);
                PlaySound(sfx_coin_pickup_gold_hole);
                break;
            case global::Collectible.Collectables.COIN_EXTRA:
                PickupCoin(EXTRA_COIN_SCORE);
                PlaySound(sfx_coin_pickup_extra);
                // Every 100 extra coins yields one gem and keeps the remainder; at 100 the counter
                // drops back to 0.
                ++collected_dishes;
                if (collected_dishes >= 100)
                {
                    collected_dishes -= 100;
                    Hud.Instance.ShowDishesCollected();
                    ShopManager.ModGems(1);
                }
                break;
            case global::Collectible.Collectables.FLY_SILVER_COIN:
                PickupCoin(FLY_SILVER_COIN_SCORE);
                PlaySound(sfx_coin_pickup_fly);
                break;
            case global::Collectible.Collectables.FLY_GOLD_COIN:
                PickupCoin(FLY_GOLD_COIN_SCORE);
                PlaySound(sfx_coin_pickup_fly);
                break;
            case global::Collectible.Collectables.BIG_FLY_COIN:
                PickupCoin(FLY_BIG_COIN_SCORE);
                PlaySound(sfx_coin_pickup_fly);
                break;
			case global::Collectible.Collectables.POWERUP_GIANT:
				LaunchGiantMode();
				ms.AddPickupPowerup();
				break;
			case global::Collectible.Collectables.POWERUP_GLIDE:
				LaunchFlyMode();
				ms.AddPickupPowerup();
				break;
			case global::Collectible.Collectables.POWERUP_MAGNET:
				LaunchMagnet();
				ms.AddPickupPowerup();
				break;
			case global::Collectible.Collectables.POWERUP_SHIELD:
				LaunchShield();
				ms.AddPickupPowerup();
				break;
			case global::Collectible.Collectables.POWERUP_SUPERSHIELD:
				LaunchSuperShield();
				ms.AddPickupPowerup();
				break;
			case global::Collectible.Collectables.SHOOT_POWERUP_WEAPON2:
	            UseWeapon2(param);
				break;
			case global::Collectible.Collectables.SHOOT_POWERUP_WEAPON3:
	            UseWeapon3(param);
				break;
            // Ignored while flying or teleporting; otherwise the player enters shooting mode
            // through PlayTransformationAnimation.
            case global::Collectible.Collectables.TRANSFORMATION_COIN:
                if (!isFly())
                {
                    MakePlayerTransformationTo(PlayerTransformation.JETPACK_SHOOTING);
                }
                break;
        }
    }

    void OnCollisionEnter2D(Collision2D theCollision)
    {
        // Only objects tagged Ground count, and only through a contact whose normal points mostly
        // up (y > 0.5), so side and ceiling hits do not ground the player.
        if (theCollision.gameObject.tag == "Ground")
        {
            foreach (ContactPoint2D contact in theCollision.contacts)
            {
                if (contact.normal.y > 0.5f)
                {
                    // The landing effect, and for a giant the shake and thud, plays only when
                    // falling faster than 0.5 units per second.
                    if (theCollision.relativeVelocity.y < -0.5f && effect_land != null)
                    {
                        effect_land.Play();
                        if (isGiant())
                        {
                            bigshake = true;
                            PlaySound(sfx_giant_land);
                        }
                    }
                    // Stays grounded while touching; OnCollisionExit2D replaces the value.
                    // enemy_cnt resets so EnemyJump counts bounces within one airtime.
                    ground_timer = 99999;
                    groundedOn = theCollision.gameObject;
                    enemy_cnt = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only leaving the surface last landed on matters. When rising, the player is airborne at
    /// once; otherwise a 0.15 s grace keeps them grounded.
    /// </summary>
    void OnCollisionExit2D(Collision2D theCollision)
    {
        if (theCollision.gameObject == groundedOn)
        {
            groundedOn = null;

            if (body.velocity.y > 0.002f)
            {
                ground_timer = 0;
            }
            else
            {
                ground_timer = 0.15f;
            }
        }
    }
    
    /// <summary>
    /// Moves between the run and shooting mode, swapping position, camera, HUD buttons and vehicle.
    /// With flash, a screen flash plays; on the return to the run it also starts a short fly.
    /// shootLevel is passed to Game.CreateShootLevel only when entering shooting.
    /// </summary>
    public void SwitchGameMode(bool shooting, bool flash, int shootLevel)
    {
        bullet_type = 0;
        if (flash)
        {
            Game.Instance.ActivateFlash();
        }

        shooting_mode = shooting;

		// Queued minishop offers are dropped on every mode change.
		Hud.Instance.next_minishops.Clear();

        if (!shooting_mode)
        {
            SetStealthAlpha(1);

            currentTransformation = PlayerTransformation.JETPACK;

            isDead = false;
            timer_dead = 0;
            // Shrinks leftover invulnerability to almost nothing so it expires next frame and sets
            // basecolor.
            if (timer_invurable > 0)
                timer_invurable = 0.0001f;

            for (int i = 0; i < fireeffect.Length; ++i)
            {
                fireeffect[i].SetActive(false);
            }

            // Returns to the run position saved on entry and puts the camera 10 units ahead of it
            // at z -10.
            cachedTransform.position = oldpos;

            gfx_shootingshield.SetActive(false);

            Vector3 pos = Vector3.zero;
            pos.z = -10;
            pos.x = oldpos.x + 10;
            cameraTransform.position = pos;

            gamebutton_jetpack_left = Hud.Instance.gamebutton_Jet_left;
            gamebutton_jetpack_right = Hud.Instance.gamebutton_Jet_right;
            
            gamebutton_shoot_left = Hud.Instance.gamebutton_Shoot_Booster_left;
            gamebutton_shoot_right = Hud.Instance.gamebutton_Shoot_Booster_right;

            gamebutton_up = Hud.Instance.gamebutton_Up;
            gamebutton_down = Hud.Instance.gamebutton_Down;

            Hud.Instance.gamebutton_Jet_left.gameObject.SetActive(true);
            Hud.Instance.gamebutton_Jet_right.gameObject.SetActive(true);

            Hud.Instance.gamebutton_Shoot_Booster_left.gameObject.SetActive(true);
            Hud.Instance.gamebutton_Shoot_Booster_right.gameObject.SetActive(true);

            Hud.Instance.gamebutton_Up.gameObject.SetActive(false);
            Hud.Instance.gamebutton_Down.gameObject.SetActive(false);

            if (!Game.Instance.tutorial)
            {
                Hud.Instance.distance_to_finish_go.SetActive(true);
            }

            lives = 0;

            // LaunchFlyMode sets the sound and grounded state, and then the timer is forced to 0.5
            // s. dontshowflyshop is kept 0.01 s longer so it is still positive when the fly ends,
            // and the headstart minishop is not offered.
            if (flash)
            {
                LaunchFlyMode();
                timer_fly = 0.5f;
                dontshowflyshop = 0.51f;
            }

            // Destroys every object the shooting level registered, then empties the list.
            for (int i = 0; i < Game.Instance.shoot_objects.Count; ++i)
            {
                Destroy(Game.Instance.shoot_objects[i]);
            }
            Game.Instance.shoot_objects.Clear();

            helmet.SetActive(false);
            weapon.SetActive(false);

            if (!Game.Instance.tutorial)
                ChallengeManager.Instance.ShowChallengeAspect();

            // Always returns to the jetpack, whatever vehicle shooting mode used.
            SwitchControlType(
                CONTROL_TYPES.CONTROL_JETPACK,
                0.1f);

            ctrl_current.gfx_model.transform.localScale = Vector3.one;
        }
        else
        {
            SetStealthAlpha(1);
            // Differs from every bullet_type, so FixedUpdateShooting plays the one-time fire sound
            // on its first frame.
            prev_bullet_type = -1;

            ShootingEnemiesGroup.current = null;

			bosswilldown = false;
			bossdown = false;

			// Saved before the player is moved to the shooting area, for the return trip.
			oldpos = cachedTransform.position;
            
            timer_shooting_shield = 0;
            // Cuts giant mode so it shrinks back within the next frame instead of lasting into
            // shooting mode.
            if (timer_giant > 0)
            {
                timer_giant = 0.001f;
            }
            
            gfx_shield.SetActive(false);
            gfx_supershield.SetActive(false);
            
            time_weapon2 = 0;
            time_weapon3 = 0;
            shottimer = 0;

            // Player at (0, 1000) and camera at (10, 1000, -10).
            Vector3 pos = Vector3.zero;
            pos.y = SHOOT_OFFSET_Y;
            Vector3 camera_pos = pos;
            camera_pos.x += 10;
            camera_pos.z = -10;
            cameraTransform.position = camera_pos;

            cachedTransform.position = pos;

            Hud.Instance.gamebutton_Shoot_Booster_left.gameObject.SetActive(false);
            Hud.Instance.gamebutton_Shoot_Booster_right.gameObject.SetActive(false);
            
            Hud.Instance.distance_to_finish_go.SetActive(false);

            // With shooting_mode already true, LaunchShield arms the shooting shield; the fly
            // timer is then forced to 1.5 s.
            LaunchShield();
            LaunchFlyMode();

            timer_fly = 1.5f;
            dontshowflyshop = 1.51f;

            // Each entry into shooting mode awards one gem.
            ShopManager.ModGems(1);

            helmet.SetActive(true);
            weapon.SetActive(true);

            ChallengeManager.Instance.HideChallengeAspect();

            Game.Instance.CreateShootLevel(shootLevel, currentTransformation);
            
            // After a transformation coin the player gets one life, and levels 2 to 5 get a
            // dedicated vehicle; level 1 keeps the jetpack. Any other entry gets three lives.
            if (currentTransformation == PlayerTransformation.JETPACK_SHOOTING)
            {
                Hud.Instance.ShowMessageAtTop(TextManager.Instance.GetLoc("@bonus_shooting_zone"));

                lives = 1;
                switch (currentLvl)
                {
                    case 2:
                        SwitchControlType(CONTROL_TYPES.CONTROL_HELI, 0.1f);
                        break;
                    case 3:
                        SwitchControlType(CONTROL_TYPES.CONTROL_ROCKET, 0.1f);
                        break;
                    case 4:
                        SwitchControlType(CONTROL_TYPES.CONTROL_STEALTH, 0.1f);
                        break;
                    case 5:
                        SwitchControlType(CONTROL_TYPES.CONTROL_UFO, 0.1f);
                        break;
                }
            }
            else
            {
                lives = 3;
            }
        }
    }

    void reCollectSprites(Transform t)
    {
        SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            plsprites.Add(sr);
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            reCollectSprites(t.GetChild(i));
        }
    }

    void SetPlayerColor(Color c)
    {
        for (int i = 0; i < plsprites.Count; ++i)
        {
        }
    }

    /// <summary>
    /// Colliders are enabled only above alpha 0.95, so a faded stealth ship passes through hazards.
    /// </summary>
    void SetStealthAlpha(float a)
    {
        playerCollider.enabled = a > 0.95f;
        playerFrontCollider.enabled = a > 0.95f;

        for (int i = 0; i < stealth_items.Length; ++i)
        {
            Color c = stealth_items[i].color;
            c.a = a;
            stealth_items[i].color = c;
        }
    }

    public void LaunchBackpack()
    {
        bool found = false;

        if (!found && !Game.Instance.tutorial)
        {
            Hud.Instance.ShowStartMenu();
        }
    }

    /// <summary>
    /// Order matters: defscale is read before SwitchControlType can flip the UFO parent,
    /// ctrl_current is cleared so nothing is hidden, and ms is fetched before AddReachDistrict.
    /// SwitchGameMode runs without flash, so no fly starts.
    /// </summary>
    void Start()
    {
        // Read before any vehicle switch, because the UFO case writes yflip into this same parent
        // scale.
        defscale = ctrl_UFO.gfx_model.transform.parent.localScale;
        yflip = defscale;
        yflip.y *= -1;

        isGameEnded = false;

        ctrl_current = null;
        SwitchControlType(ctrl_type, 2.5f);

        stuck_time = 1.5f;

        plsprites = new System.Collections.Generic.List<SpriteRenderer>();

        object_flysound.GetComponent<AudioSource>().volume = 0;
        oldpos = cachedTransform.position;
        if (osfx_slideloop != null)
            osfx_slideloop.SetActive(false);
        ms = MissionManager.Instance;

        if (effect_jump_single != null)
            effect_jump_single.Stop();
        if (effect_slide) effect_slide.enableEmission = false;
        if (effect_run != null)
            effect_run.Stop();

        body = GetComponent<Rigidbody2D>();

        speed = 0;
        
        strx = cachedTransform.position.x;
        prevx = strx;

        gfx_shield.SetActive(false);
        gfx_supershield.SetActive(false);
        if (gfx_shootingshield != null)
            gfx_shootingshield.SetActive(false);

        size = 1;

        // Upgrade levels stored per character name; each level adds half a second to that
        // power-up.
        modify_giant = (PlayerPrefs.GetInt(name + "_prop_giant", 0)) * 0.5f;
        modify_magnet = (PlayerPrefs.GetInt(name + "_prop_magnet", 0)) * 0.5f;
        modify_fly = (PlayerPrefs.GetInt(name + "_prop_fly", 0)) * 0.5f;
        modify_shield = (PlayerPrefs.GetInt(name + "_prop_shield", 0)) * 0.5f;
        // Reads with a default of 0 when no shots were ever saved.
        shoots = PlayerPrefs.GetInt(name + "_shots");
        Hud.Instance.shoots.text = shoots.ToString();

        if (!Game.Instance.tutorial)
            LaunchBackpack();

		gamebutton_up = Hud.Instance.gamebutton_Up;
		gamebutton_down = Hud.Instance.gamebutton_Down;

        SwitchGameMode(shooting_mode, false, 1);

        SetPlayerColor(Color.white);

        ms.AddReachDistrict(currentLvl);
	}

    /// <summary>
    /// Runs each physics step. If the player moved less than speed / 150 since the last step (0.1
    /// units at speed 15), jamtime grows. After 0.1 s the knock animation is chosen, with its sound
    /// on the change, and after stuck_time seconds the player dies. Any normal step resets jamtime.
    /// </summary>
    void TestJam()
    {
        delta = Mathf.Abs(cachedTransform.position.x - prevx);
        prevx = cachedTransform.position.x;
        if (delta < speed / 150.0f)
        {
            if (jamtime > 0.1f)
            {
                newanim = anm_knock.name;
                if (anm != newanim)
                {
                    PlaySound(sfx_knock);
                }
            }
            jamtime += Time.deltaTime;
        }
        else
        {
            jamtime = 0;
        }

        if (jamtime > stuck_time)
        {
            PlayDeadAnim();
            PlaySound(sfx_dead_knock);
        }
    }

    /// <summary>
    /// Called once per frame from FixedUpdateBase; velocity is zeroed on each teleport frame, and
    /// the last frame sets the Game flag activate_save_cloud.
    /// </summary>
    void UpdateTeleport()
    {
        if (timer_teleport > 0)
        {
            if (timer_teleport > 5)
            {
                Vector3 pos = cachedTransform.position;
                pos.y = 4;
                pos.x += 40;
                cachedTransform.position = pos;

                pos = cameraTransform.position;
                pos.x += 40;
                cameraTransform.position = pos;
            }

            timer_teleport--;

            body.velocity = Vector2.zero;

            if (timer_teleport == 0)
            {
                Game.Instance.activate_save_cloud = true;
            }
        }
    }

    /// <summary>
    /// Builds vertical velocity for one physics step: it reads input, applies the vehicle-specific
    /// thrust, then adds gravity and damping and clamps to the play band. Horizontal speed is
    /// written separately in FixedUpdateBase.
    /// </summary>
    void JetpackFixedUpdate()
    {
        float shoot_offset_y = shooting_mode ? SHOOT_OFFSET_Y : 0.0f;

        // Returns before any velocity change, so the body keeps its current motion while input is
        // blocked.
        if (controlblock > 0)
        {
            controlblock -= Time.fixedDeltaTime;
            jump_pressed = false;
            jump_hold = false;
            return;
        }

        if (isDead)
        {
            jump_pressed = false;
            jump_hold = false;
        }
        else if (null != GamePadChecker.Instance && GamePadChecker.Instance.isConnected)
        {
            jump_pressed |= (Input.GetAxis("Vertical") > 0.0f || Input.GetButtonDown("Jump"));
            jump_hold = (Input.GetAxis("Vertical") > 0.0f || Input.GetButton("Jump"));
        }
        else
        {
            jump_pressed |= (gamebutton_jetpack_left.isTouchPress() || gamebutton_jetpack_right.isTouchPress());
            jump_hold = (gamebutton_jetpack_left.isTouchOn() || gamebutton_jetpack_right.isTouchOn());
        }

        Vector2 c = body.velocity;

        float correct_TOP_play_area_to_shooting_mode = 0.0f;

        // The wrap: the player rises at a fixed 9 units per second with colliders off. Above 6.5
        // they jump to -7, and the wrap ends once y is back inside -3.5 to 4.5. From -7 the band
        // is reached after about 0.39 s.
        if (isLoopFromTopToBottom && ctrl_type == CONTROL_TYPES.CONTROL_JETPACK && !shooting_mode)
        {
            c.y = 9.0f;

            if (cachedTransform.position.y < -3.5f + shoot_offset_y
                    || cachedTransform.position.y > 4.5f + shoot_offset_y)
            {
                if (cachedTransform.position.y > 6.5f + shoot_offset_y)
                {
                    cachedTransform.position
                        = new Vector3(cachedTransform.position.x,
                                      -7.0f + shoot_offset_y,
                                      cachedTransform.position.z);
                }
            }
            else
            {
                isLoopFromTopToBottom = false;
                playerCollider.enabled = true;
                playerFrontCollider.enabled = true;
            }

            body.velocity = c;

            jump_pressed = false;
            return;
        }
        else if (ctrl_type == CONTROL_TYPES.CONTROL_HUGE_ROBOT)
        {
        }
        else if (ctrl_type == CONTROL_TYPES.CONTROL_STEALTH)
        {
            // Dash: v.x = 5·sin(2π·t), which is zero at t = 0.5, peaks at t = 0.25 and ends near
            // zero. v is rotated to the arrow angle, and the result is scaled by jet_force,
            // launchtime, 15 and the step.
            if (stealth_timer > 0)
            {
                if (ctrl_current.effect_propulsors != null)
                {
                    for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
                    {
                        ctrl_current.effect_propulsors[i].enableEmission = true;
                        ctrl_current.effect_propulsors[i].Play();
                    }
                }

                Vector3 v = Vector3.zero;
                v.x = 5.0f * Mathf.Sin(2.0f * 3.14f * stealth_timer);
                v = Quaternion.AngleAxis(90.0f * Mathf.Cos(stealth_arrow_timer), Vector3.back) * v;

                c.y = Time.fixedDeltaTime * ctrl_current.jet_force * launchtime * v.y * 15.0f;
                c.x += Time.fixedDeltaTime * ctrl_current.jet_force * launchtime * v.x * 15.0f;

                // Time.deltaTime equals the fixed step inside FixedUpdate.
                stealth_timer -= Time.deltaTime;
                if (stealth_timer <= 0)
                {
                    SetStealthAlpha(1);
                }
                else
                {
                    // Alpha is 1 - sin(2π·t) clamped to 0.15, so the ship is most transparent, and
                    // collider-free, in the middle of the dash.
                    float a = 1 - Mathf.Sin(2.0f * 3.14f * stealth_timer);
                    if (a < 0.15f)
                        a = 0.15f;
                    SetStealthAlpha(a);
                }
            }
            else
            {
                // While idle, the arrow sweeps between -90 and +90 degrees following cos, with a
                // period of about 1.57 s, 5 units from the ship; a tap starts a 0.5 s dash in that
                // direction.
                stealth_arrow_timer += Time.fixedDeltaTime * 4;
                float veloc = 5.0f;

                Vector3 v = Vector3.zero;
                v.x = veloc;
                v = Quaternion.AngleAxis(90.0f * Mathf.Cos(stealth_arrow_timer), Vector3.back) * v;
                stealth_arrow.transform.localPosition = v;

                if (jump_pressed)
                {
                    stealth_timer = 0.5f;
                }
            }
        }
        else if (ctrl_type == CONTROL_TYPES.CONTROL_UFO)
        {
            if (jump_pressed)
            {
                // Each tap swaps floor and ceiling by negating gravity and flips the model to
                // match.
                ctrl_current.jet_gravity *= -1.0f;
                if (ctrl_current.jet_gravity > 0.0f)
                {
                    ctrl_current.gfx_model.transform.parent.localScale = yflip;
                }
                else
                {
                    ctrl_current.gfx_model.transform.parent.localScale = defscale;
                }
                if (ctrl_current.effect_propulsors != null)
                {
                    for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
                    {
                        ctrl_current.effect_propulsors[i].enableEmission = true;
                        ctrl_current.effect_propulsors[i].Play();
                    }
                }
            }
        }
        else if (ctrl_type == CONTROL_TYPES.CONTROL_HELI)
        {
            if (jump_pressed)
            {
                // A tap sets a fixed upward speed instead of adding to it: with jet_force 60 that
                // is about 13.3.
                c.y = ctrl_Heli.jet_force / 4.5f;
                if (ctrl_current.effect_propulsors != null)
                {
                    for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
                    {
                        ctrl_current.effect_propulsors[i].enableEmission = true;
                        ctrl_current.effect_propulsors[i].Play();
                    }
                }
            }
        }
        else if (jump_hold)
        {
            if (ctrl_current.effect_propulsors != null)
            {
                for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
                {
                    ctrl_current.effect_propulsors[i].enableEmission = true;
                }
            }

            // Held thrust adds jet_force per second: 60 × 0.02 = 1.2 per step at a 0.02 s step.
            c.y += Time.fixedDeltaTime * ctrl_current.jet_force;

            // Boost input: both touch jet buttons held, the gamepad combination, or the AltGr key.
            if (((gamebutton_jetpack_left.isTouchOn() && gamebutton_jetpack_right.isTouchOn()))
                || (null != GamePadChecker.Instance && GamePadChecker.Instance.isConnected && (Input.GetAxis("Vertical") > 0.0f && Input.GetButtonDown("Jump")) || Input.GetKey(KeyCode.AltGr) == true))
            {
                // Boost works only for the jetpack and only while launchtime remains. launchtime
                // drains at 3 per second, so a full 0.5 lasts about 0.17 s, and it refills at 0.5
                // per second, so a full refill takes 1 s.
                if (launchtime > 0 && ctrl_type == CONTROL_TYPES.CONTROL_JETPACK)
                {
                    c.y += Time.fixedDeltaTime
                        * ctrl_current.jet_force
                        * ctrl_current.jet_launchforce
                        * launchtime;

                    launchtime -= Time.fixedDeltaTime * 3;
                    if (launchtime < 0)
                    {
                        launchtime = 0.0f;
                        if (ctrl_current.effect_launchpropulsors != null)
                        {
                            for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
                            {
                                ctrl_current.effect_launchpropulsors[i].enableEmission = false;
                            }
                        }
                    }

                    // Boosting while rising above 5 - 0.2 = 4.8 in the run starts the wrap handled
                    // at the top of this method.
                    if (cachedTransform.position.y > 5.0f + shoot_offset_y + TOP_OFFSET
                        && c.y > 0.0f
                        && !shooting_mode)
                    {
                        isLoopFromTopToBottom = true;
                        playerCollider.enabled = false;
                        playerFrontCollider.enabled = false;
                    }

                }
                else
                {
                    if (ctrl_current.effect_launchpropulsors != null)
                    {
                        for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
                        {
                            ctrl_current.effect_launchpropulsors[i].enableEmission = false;
                        }
                    }

                    launchtime += Time.fixedDeltaTime / 2;
                    if (launchtime > 0.5f)
                    {
                        launchtime = 0.5f;
                    }
                }
            }
            else
            {
                if (ctrl_current.effect_launchpropulsors != null)
                {
                    for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
                    {
                        ctrl_current.effect_launchpropulsors[i].enableEmission = false;
                    }
                }

                launchtime += Time.fixedDeltaTime / 2;
                if (launchtime > 0.5f)
                {
                    launchtime = 0.5f;
                }
            }
        }
        else
        {
            launchtime += Time.fixedDeltaTime / 2;
            if (launchtime > 0.5f)
            {
                launchtime = 0.5f;
            }
            if (ctrl_current.effect_propulsors != null)
            {
                for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
                {
                    ctrl_current.effect_propulsors[i].enableEmission = false;
                }
            }
            if (ctrl_current.effect_launchpropulsors != null)
            {
                for (int i = 0; i < ctrl_current.effect_launchpropulsors.Length; ++i)
                {
                    ctrl_current.effect_launchpropulsors[i].enableEmission = false;
                }
            }
        }

        // Gravity is added per step without time scaling; damping then removes part of the result,
        // so c.y = 10 with damping 2.45 at a 0.02 s step loses 0.49.
        c.y += ctrl_current.jet_gravity;
        c.y -= Time.fixedDeltaTime * c.y * ctrl_current.jet_damping;

        // Shooting-mode jetpack and every non-jetpack vehicle get a floor 1.6 units lower: -5.4
        // instead of -3.8.
        if (shooting_mode && ctrl_type == CONTROL_TYPES.CONTROL_JETPACK || (ctrl_type == CONTROL_TYPES.CONTROL_ROCKET || ctrl_type == CONTROL_TYPES.CONTROL_UFO || ctrl_type == CONTROL_TYPES.CONTROL_STEALTH|| ctrl_type == CONTROL_TYPES.CONTROL_HELI))
        {
            correct_TOP_play_area_to_shooting_mode = -1.6f;
        }

        // Stops vertical motion that would leave the band. Only the ceiling also snaps the
        // position back; at the floor, downward speed is just zeroed.
        if ((cachedTransform.position.y >= CAMERA_BOUNDARY + shoot_offset_y + TOP_OFFSET && c.y > 0) ||
            (cachedTransform.position.y < -3.8f + shoot_offset_y + correct_TOP_play_area_to_shooting_mode && c.y < 0))
        {
            if (cachedTransform.position.y >= CAMERA_BOUNDARY + shoot_offset_y + TOP_OFFSET)
            {
                Vector3 v = cachedTransform.position;
                v.y = CAMERA_BOUNDARY + shoot_offset_y + TOP_OFFSET;
                cachedTransform.position = v;
            }
            c.y = 0;
        }

        body.velocity = c;

        jump_pressed = false;
    }

    /// <summary>
    /// While dead in shooting mode, vertical velocity fades by its own size per second instead of
    /// running jetpack physics.
    /// </summary>
    void FixedUpdate()
    {
        if (!isDead)
            JetpackFixedUpdate();
        if (!isDead)
            TestJam();
        else
        {
            if (shooting_mode)
            {
                Vector2 c = body.velocity;
                c.y -= Time.deltaTime * c.y;
                body.velocity = c;
            }
        }
	}

    /// <summary>
    /// Bounces off a stomped enemy; the second stomp in one airtime sets bonus_SUPER and restarts
    /// the count.
    /// </summary>
    public void EnemyJump()
    {
        Vector2 velocity = body.velocity;
        velocity.y = jump_enemy;
        body.velocity = velocity;
        PlaySound(sfx_enemy_kill);

        ++enemy_cnt;
        if (enemy_cnt == 2)
        {
            enemy_cnt = 0;
            bonus_SUPER = true;
        }
    }

    /// <summary>
    /// A run-mode hit goes on to EnemyDead, and EnemyDead sends shooting-mode hits back here, so
    /// each mode's rules apply whichever is called. A shooting shield above 1 s drops to 1 s; hits
    /// while it is at or below 1 s are absorbed silently.
    /// </summary>
    public void EnemyBulletHit()
    {
        if (Game.Instance.tutorial)
        {
            return;
        }

        if (!shooting_mode)
        {
            EnemyDead();
            return;
        }

        if (isDead)
			return;
		if (timer_invurable > 0)
			return;

        if (timer_shooting_shield > 0)
        {
            if (timer_shooting_shield > 1)
            {
                timer_shooting_shield = 1;
                PlaySound(sfx_lost_shootshield);
                if (effect_lost_shootshield != null)
                    effect_lost_shootshield.Play();
            }
            return;
        }

		lives--;

        if (shooting_mode && sfx_say_dead != null && sfx_say_dead.Length > 0)
        {
            PlaySound(sfx_say_dead[UnityEngine.Random.Range(0, sfx_say_dead.Length)]);
        }
        
        if (shooting_mode)
        {
            if (lives > 0)
                newanim = anm_shoot_die.name;
            else
                newanim = anm_shoot_finaldie.name;

            // Taking a 1 s death clip as an example: timer_dead is 1.5, the blink starts after
            // 0.75 s and invulnerability lasts 3.75 s. The final death gets 2 s and no real
            // invulnerability.
            if (lives > 0)
                timer_dead = anm_shoot_die.length + 0.5f;
            else
                timer_dead = 2.0f;
            shoot_dead_breaktime = timer_dead / 2.0f;

            if (lives > 0)
            {
                timer_invurable = 3.0f + shoot_dead_breaktime;
            }
            else
            {
                timer_invurable = 0.001f;
            }
        
        }
		isDead = true;

		var velocity = body.velocity;
        
        if (!shooting_mode)
        {
            velocity.x = 0;
            velocity.y = -2;
        }
        body.velocity = velocity;
		ground_timer = 0.3f;

        anm = newanim;
        newanim = null;
        if (ctrl_current != null && animator)
            animator.CrossFade(anm, 0.1f);

        PlaySound(sfx_dead_by_enemy);
        
		// Losing the last life in a shooting zone reached by transformation ends the level through
		// ShowEndFinalShooting; other shooting zones return to the run in FixedUpdateShooting.
		if (shooting_mode)
		{
			if (lives == 0)
			{
                if (currentTransformation == PlayerTransformation.JETPACK_SHOOTING)
                {
                    lost_final_shooting = true;
                    StartCoroutine(ShowEndFinalShooting());
                }
				PlaySound(end_shooting);
			}
		}
		else
		{
			PlaySound(end_jetpack);
		}
	}

    /// <summary>
    /// Ignored in the tutorial and while flying. A supershield is checked before a regular shield,
    /// and either one drops to 1 s and absorbs the hit. Otherwise the player dies; a "laser"
    /// death_from also costs a gem.
    /// </summary>
    public void EnemyDead(string death_from = null)
    {
        if (Game.Instance.tutorial)
        {
            return;
        }
        if (shooting_mode)
        {
            EnemyBulletHit();
            return;
        }

        if (isFly())
        {
            return;
        }

        if (timer_supershield > 0)
        {
            if (timer_supershield > 1)
            {
                timer_supershield = 1.0f;
                PlaySound(sfx_lost_supershield);
                if (effect_lost_supershield != null)
                    effect_lost_supershield.Play();
            }
            return;
        }
        if (timer_shield > 0)
        {
            if (timer_shield > 1)
            {
                PlaySound(sfx_lost_shield);
                if (effect_lost_shield != null)
                    effect_lost_shield.Play();
                timer_shield = 1.0f;
            }
            return;
        }
        
        var velocity = body.velocity;

        if (!shooting_mode)
        {
            velocity.x = 0;
        }
        
        newanim = anm_enemy_dead.name;
        isDead = true;
        body.velocity = velocity;
        ground_timer = 0.3f;

        RemoveGem(death_from);

        PlayDeadAnim();
        PlaySound(sfx_dead_by_enemy);
        if (shooting_mode)
            PlaySound(end_shooting);
        else
            PlaySound(end_jetpack);
    }

    /// <summary>
    /// FixedUpdateBase runs here once per rendered frame, so its timers use frame time despite the
    /// name.
    /// </summary>
    void Update()
    {
        if (shoot_booster_delay >= 0)
        {
            shoot_booster_delay -= Time.deltaTime;
        }

        if (null != GamePadChecker.Instance && GamePadChecker.Instance.isConnected
            && Input.GetButtonDown("Fire"))
        {
            ShootBooster();
        }
        FixedUpdateBase();
    }

    public void ForceJump(float force)
    {
        Vector2 c = body.velocity;
        c.y = force;
        body.velocity = c;
    }

    /// <summary>
    /// Runs each frame in shooting mode. Once the lives are gone and the death timer falls below 1
    /// s, the player goes back to the run; after the 2 s final death that takes about 1 s.
    /// </summary>
    void FixedUpdateShooting()
    {
        if (lives <= 0 && timer_dead < 1.0f && isDead)
        {
            isDead = false;
            timer_dead = 0;
            SwitchGameMode(false, true, 1);
            return;
        }


        // No firing while flying, so the entry fly into the shooting area is safe.
        if (!isDead && !isFly())
        {
            shottimer -= Time.deltaTime;
        }

        if (!isDead)
        {
            if (prev_bullet_type != bullet_type)
            {
                prev_bullet_type = bullet_type;
                if (one_time_sfx.Length > bullet_type)
                {
                    if (one_time_sfx[bullet_type])
                    {
                        PlaySound(sfx_fire[bullet_type]);
                    }
                }
            }

            // Weapon 3 outranks weapon 2, and weapon 2 time is kept, not spent, while weapon 3
            // runs. When either runs out, its minishop is offered once per name.
            if (time_weapon3 > 0)
            {
                time_weapon3 -= Time.deltaTime;
                bullet_type = 2;

				if (time_weapon3 <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_weapon3.name))
				{
		            Hud.Instance.next_minishops.Add(Hud.Instance.minishop_weapon3);
					Hud.Instance.was_minishops.Add(Hud.Instance.minishop_weapon3.name);
				}
            }
            else if (time_weapon2 > 0)
            {
                time_weapon2 -= Time.deltaTime;
                bullet_type = 1;

				if (time_weapon2 <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_weapon2.name))
				{
		            Hud.Instance.next_minishops.Add(Hud.Instance.minishop_weapon2);
					Hud.Instance.was_minishops.Add(Hud.Instance.minishop_weapon2.name);
				}
            }
            else
            {
                bullet_type = 0;
            }
        }

        // Only the muzzle effect of the active bullet type is shown, and none after the boss falls
        // or while dead.
        for (int i = 0; i < fireeffect.Length; ++i)
        {
            bool make_this_active = (i == bullet_type) && (!bosswilldown) && !isDead;
            if (fireeffect[i].activeInHierarchy != make_this_active)
            {
                fireeffect[i].SetActive(make_this_active);
            }
        }
        ShootBullets();
    }

    /// <summary>
    /// Per-frame logic shared by both modes: blink colours, fly sound, shooting update, mission
    /// reporting, grounded state, footsteps, the death hold, power-up timers, speed, animation and
    /// mode exits. Each early return (menumode, death) skips everything after it.
    /// </summary>
    void FixedUpdateBase()
    {
        shoot_dead_breaktime -= Time.deltaTime;

        if (timer_invurable > 0)
        {
            timer_invurable -= Time.deltaTime;
            if (timer_invurable <= 0)
            {
                basecolor = true;
            }
        }
        // Invulnerability blink after the death pause: k = int(timer × 20), so every fourth 0.05 s
        // slice picks red and the rest half-transparent white.
        if (shooting_mode && timer_invurable > 0 && shoot_dead_breaktime <= 0)
        {
            int k = ((int)(timer_invurable * 20));
            if ((k & 3) == 0)
            {
                SetPlayerColor(Color.red);
            }
            else
            {
                Color v = Color.white;
                v.a = 0.5f;
                SetPlayerColor(v);
            }
        }
        // In the last 1.5 s of giant mode, the colour alternates every 0.1 s.
        if (timer_giant > 0 && timer_giant < 1.5f)
        {
            int k = ((int)(timer_giant * 10));
            if ((k & 1) > 0)
            {
                SetPlayerColor(Color.red);
            }
            else
            {
                Color v = Color.white;
                v.a = 0.8f;
                SetPlayerColor(v);
            }
            basecolor = true;
        }
        else if (basecolor)
        {
            SetPlayerColor(Color.white);
            basecolor = false;
        }

        if (Hud.Instance.isPause())
        {
            object_flysound.GetComponent<AudioSource>().volume = 0.0f;
        }
        else if (timer_fly > 0)
        {
            // Fades at 2 per second, so the fly loop reaches full or silent volume in 0.5 s.
            if (object_flysound.GetComponent<AudioSource>().volume < 1.0f)
            {
                object_flysound.GetComponent<AudioSource>().volume += Time.deltaTime * 2.00f;
            }
            else
            {
                object_flysound.GetComponent<AudioSource>().volume = 1.0f;
            }
        }
        else
        {
            if (object_flysound.GetComponent<AudioSource>().volume > 0.0f)
            {
                object_flysound.GetComponent<AudioSource>().volume -= Time.deltaTime * 2.00f;
            }
            else
            {
                object_flysound.GetComponent<AudioSource>().volume = 0.0f;
            }
        }

        if (shooting_mode)
        {
            if (effect_slide) effect_slide.enableEmission = false;
            FixedUpdateShooting();
        }

		// Reports only positive changes. Meters count only when the change is 1 to 9, so a 40-unit
		// teleport jump or the drop to x = 0 on entering shooting is not counted.
		if (score-prev_score > 0)
		{
        	ms.AddScores(score-prev_score);
		}
        prev_score = score;

		int dist = (int)distance;
		if (dist-prev_meter > 0 && dist-prev_meter < 10)
        {
        	ms.AddMeter(dist-prev_meter);
			if (was_shot)
			{
				ms.ClearMeterWithoutShot();
			}
			else
			{
				ms.AddMeterWithoutShot(dist-prev_meter);
			}
		}
		prev_meter = dist;


        // Freezes the player. In shooting mode it also revives them, clears menumode and gives a
        // 5-unit upward kick.
        if (menumode)
        {
        	gfx_magnet_effect.SetActive(false);
            body.velocity = Vector2.zero;
            
            if (shooting_mode)
            {
                isDead = false;
                menumode = false;
                timer_dead = 0;
                
                if (ctrl_current != null && animator)
                    animator.Play(anm_shoot_fly.name);
                ForceJump(5.0f);
            }
            
            return;
        }

        UpdateTeleport();

        if (ground_timer > 0)
        {
            isGrounded = true;
        }
        else
        {
            isGrounded = false;
        }
        // ground_timer keeps falling below zero once airborne; only the collision handlers raise
        // it.
        ground_timer -= Time.deltaTime;

        if (effect_fly != null)
        {
            effect_fly.enableEmission = isFly() && !isDead;
        }
        if (effect_giant != null)
        {
            effect_giant.enableEmission = isGiant() && !isDead;
        }
        // Footsteps: the run clip's progress is turned into a 0–12 phase. The first step plays
        // between 3.5 and 9.25 and the second above 9.25; without a legacy Animation the phase
        // stays 0 and no steps play.
        if (effect_run != null)
        {
            if (!isDead && isGrounded)
            {
                float run_phase = 1;
                if (gfx_model.GetComponent<Animation>())
                    run_phase = gfx_model.GetComponent<Animation>()[anm_run.name].time / gfx_model.GetComponent<Animation>()[anm_run.name].clip.length;
                int whole_loops = (int)run_phase;
                run_phase = run_phase - whole_loops;
                run_phase *= 12;
                if (stepcnt == 1)
                {
                    if (run_phase > 9.25f)
                    {
                        effect_run.Play();
                        if (isGiant())
                    	{
                    		smallshake = true;
                    		PlaySound(sfx_giant_step);
                    	}
                        stepcnt = 0;
                    }
                }
                else
                {
                    if (run_phase > 3.5f && run_phase < 9.25f)
                    {
                        effect_run.Play();
                        if (isGiant())
                    	{
                    		smallshake = true;
                    		PlaySound(sfx_giant_step);
                    	}
                        stepcnt = 1;
                    }
                }
            }
            else
            {
                stepcnt = 2;
            }
        }

        var velocity = body.velocity;

        // During the death hold, input is dropped, shields are hidden and vertical speed fades at
        // 10 per second; nothing later in this method runs.
        if (timer_dead > 0)
        {
            jump_pressed = false;
            jump_hold = false;

            if (gfx_shield.activeInHierarchy)
            {
                gfx_shield.SetActive(false);
            }
            if (gfx_shootingshield != null && gfx_shootingshield.activeInHierarchy)
            {
                gfx_shootingshield.SetActive(false);
            }
            
            timer_dead -= Time.deltaTime;
            velocity.y -= velocity.y * Time.deltaTime * 10.0f;
            body.velocity = velocity;

            if (isDead && gfx_magnet_effect != null)
            {
                gfx_magnet_effect.SetActive(false);
            }

            return;
        }
        else if (isDead && !shooting_mode)
        {
            timer_dead = 3;
            return;
        }

        // Marks that at least one live frame has run; OnApplicationPause checks it.
        game_running = true;
        
        // Giant growth: the size rises at 10 per second to 1.8 (about 0.08 s) while nudging the
        // player up. In the last 0.1 s it shrinks back and sets Game.destroy_enemies.
        if (timer_giant > 0)
        {
            timer_giant -= Time.deltaTime;
            if (timer_giant < 0.1f)
            {
                Game.Instance.destroy_enemies = 0.5f;

                size -= Time.deltaTime * 10;
                if (size < 1)
                {
                    size = 1;
                }
                cachedTransform.localScale = Vector3.one * size;
            }
            else if (size < 1.8f)
            {
                size += Time.deltaTime * 10;
                if (size > 1.8f)
                {
                    size = 1.8f;
                }

				//FIX PLAYER POSITION
				Vector3 ppos = cachedTransform.position;
				ppos.y += Time.deltaTime * 10;
				cachedTransform.position = ppos;

                cachedTransform.localScale = Vector3.one * size;
            }

            if (timer_giant <= 0)
            {
                cachedTransform.localScale = Vector3.one;
                size = 1;

				Hud.Instance.next_minishops.Add(Hud.Instance.minishop_giant);
            }
        }

        if (timer_magnet > 0)
        {
            timer_magnet -= Time.deltaTime;

			if (timer_magnet <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_magnet.name))
			{
				Hud.Instance.next_minishops.Add(Hud.Instance.minishop_magnet);
				Hud.Instance.was_minishops.Add(Hud.Instance.minishop_magnet.name);
			}
        }
        if (!isDead && timer_magnet > 0 && gfx_magnet_effect != null && Time.timeScale > 0)
        {
            gfx_magnet_effect.SetActive(true);
        }
        else if (gfx_magnet_effect != null)
        {
            gfx_magnet_effect.SetActive(false);
        }
		if (timer_teleport > 0)
		{
			speed = 0;
		}
		else
		{
	        // One speed step per Constants.SPEED_UP_IN_METERS travelled, capped at MAX_SPEED_UP;
	        // the integer division truncates, and effect_speedup flags each change.
	        int t = (int)(cachedTransform.position.x - strx) / Constants.SPEED_UP_IN_METERS;
			if (t > Constants.MAX_SPEED_UP)
			{
				t = Constants.MAX_SPEED_UP;
			}
	        if (speedup != t)
	        {
	            speedup = t;
	            effect_speedup = true;
	            
	        }
	        speed = strspeed + speedup;
		}

        // While flying, height is pulled toward y = 2 by (2 - y) × 5 whenever y is below 5: from y
        // = 0 that is 10 upward. Speed becomes the fly or shooting speed.
        if (timer_fly > 0)
        {
            timer_fly -= Time.deltaTime;
            if (timer_fly <= 0)
            {
                Game.Instance.activate_save_cloud = true;

                if (dontshowflyshop <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_headstart.name))
				{
		            Hud.Instance.next_minishops.Add(Hud.Instance.minishop_headstart);
					Hud.Instance.was_minishops.Add(Hud.Instance.minishop_headstart.name);
				}

                Game.Instance.destroy_enemies = 0.5f;
            }

            dontshowflyshop -= Time.deltaTime;

            newanim = anm_fly.name;
            if (shooting_mode)
            {
                if (cachedTransform.position.y < 5.0f + SHOOT_OFFSET_Y) {
                   velocity.y = (2.0f + SHOOT_OFFSET_Y - cachedTransform.position.y) * 5;
                }
                speed = Constants.SHOOTING_SPEED;
            }
            else
            {
                if (cachedTransform.position.y < 5)
                {
                    velocity.y = (2 - cachedTransform.position.y) * 5;
                }
                speed = ctrl_current.jet_flyspeed;
            }
        }
        // In its last 1.1 s a shield blinks by toggling on each 1/16 s; timer_shooting_shield × 16
        // gives the slice.
        if (shooting_mode)
        {
            if (timer_shooting_shield > 0)
            {
                timer_shooting_shield -= Time.deltaTime;
                if (timer_shooting_shield <= 1.1)
                {
                    int p = (int)(timer_shooting_shield * 16);
                    if (gfx_shootingshield.activeInHierarchy != ((p & 1) > 0))
                        gfx_shootingshield.SetActive(((p & 1) > 0));
                }
                if (timer_shooting_shield <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_shield.name))
                {
                    Hud.Instance.next_minishops.Add(Hud.Instance.minishop_shield);
                    Hud.Instance.was_minishops.Add(Hud.Instance.minishop_shield.name);
                    gfx_shootingshield.SetActive(false);
                }
            }
        }
        else
        {
            if (timer_supershield > 0)
            {
                timer_supershield -= Time.deltaTime;
                if (timer_supershield <= 1.1)
                {
                    int p = (int)(timer_supershield * 16);
                    if (gfx_supershield.activeInHierarchy != ((p & 1) > 0))
                        gfx_supershield.SetActive(((p & 1) > 0));
                    if (gfx_shield.activeInHierarchy != ((p & 1) <= 0))
                        gfx_shield.SetActive(((p & 1) <= 0));
                }
                else if (!gfx_supershield.activeInHierarchy)
                    gfx_supershield.SetActive(true);

                // When the supershield ends, a regular shield takes over with an effectively
                // endless timer.
                if (timer_supershield <= 0)
                {
                    gfx_supershield.SetActive(false);
                    timer_shield = 999999;
                }
            }
            // The regular shield ticks only once the supershield is gone, so its time is held
            // while both are set.
            if (timer_shield > 0 && timer_supershield <= 0)
            {
                timer_shield -= Time.deltaTime;
                if (timer_shield <= 1.1)
                {
                    int p = (int)(timer_shield * 16);
                    if (gfx_shield.activeInHierarchy != ((p & 1) > 0))
                        gfx_shield.SetActive(((p & 1) > 0));
                }
                else if (!gfx_shield.activeInHierarchy)
                    gfx_shield.SetActive(true);

                if (timer_shield <= 0 && !Hud.Instance.was_minishops.Contains(Hud.Instance.minishop_shield.name))
                {
                    Hud.Instance.next_minishops.Add(Hud.Instance.minishop_shield);
                    Hud.Instance.was_minishops.Add(Hud.Instance.minishop_shield.name);
                    gfx_shootingshield.SetActive(false);
                }
            }
        }

        // The horizontal velocity always comes from speed, so earlier x changes to velocity are
        // overwritten here.
        velocity.x = speed;
        distance = cachedTransform.position.x - strx;

        // While bosswilldown stays set, the hurray animation is chosen each frame; its sound plays
        // only when the animation changes.
        if (shooting_mode && bosswilldown)
        {
            newanim = anm_shoot_hurray.name;
            if (anm != newanim)
            {
                PlaySound(sfx_hurray);
            }

            if (null != UnityAnalyticsIntegration.Instance)
            {
                UnityAnalyticsIntegration.Instance.TrackDefeatBoss(Instance.CurrentLvl);
            }
            ms.AddDefeatBoss(currentLvl);
        }

        float shoot_offset_y = shooting_mode ? SHOOT_OFFSET_Y : 0.0f;
        body.velocity = velocity;
        // Falling 15 units below the band's base kills the player with the fallout sound.
        if (cachedTransform.position.y - shoot_offset_y < -15.0f)
        {
            isDead = true;
            body.velocity = Vector2.zero;
            PlaySound(sfx_dead_fallout);
        }


        if (shooting_mode)
        {
            if (isDead)
            {
                newanim = anm_shoot_die.name;
            }
        }

        // Crossfades only when a new animation differs from the current one, so repeated requests
        // do not restart it.
        if (newanim != null && newanim != anm)
        {
            anm = newanim;
            newanim = null;
            if (ctrl_current != null && animator)
                animator.CrossFade(anm, 0.1f);
        }
        


		if (shooting_mode)
        {
            // A downed boss sends the player back to the run with a flash and shows the winning
            // result.
            if (bossdown)
            {
                SwitchGameMode(false, true, 1);
                lost_final_shooting = false;
                StartCoroutine(ShowEndFinalShooting());
            }
        }
    }

    /// <summary>
    /// Null clips are skipped, so optional sounds can be left unassigned.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            cachedTransform.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    void StopSound()
    {
        GetComponent<AudioSource>().Pause();
        GetComponent<AudioSource>().clip = null;
    }

    public void PickupCoin(int scr)
    {
        effect_coins.Play();

        score += scr;
    }

    /// <summary>
    /// In the run, the 4th group sets GREAT and the 7th sets PERFECT and restarts the count. In
    /// shooting mode, a voice plays at 4 and 23, and then the count drops to -15..-10, so the next
    /// voice needs 14 to 19 more groups.
    /// </summary>
    public void AddBonusScore(int scr)
    {
        bonus++;
        PlaySound(sfx_coin_bonus);

        score += scr;
        
        bonus_group = scr;

        ++coingroup_cnt;
        if (!shooting_mode)
        {
            if (coingroup_cnt == 4)
            {
                bonus_GREAT = true;
            }
            if (coingroup_cnt == 7)
            {
                coingroup_cnt = 0;
                bonus_PERFECT = true;
            }
        }
        else
        {
            if (sfx_say_good != null && sfx_say_good.Length > 0)
            {
                if (coingroup_cnt == 4)
                {
                    PlaySound(sfx_say_good[UnityEngine.Random.Range(0,
                                sfx_say_good.Length)]);
                }
                else if (coingroup_cnt == 23)
                {
                    PlaySound(sfx_say_good[UnityEngine.Random.Range(0,
                                sfx_say_good.Length)]);
                    coingroup_cnt = UnityEngine.Random.Range(0, 6) - 15;
                }
            }
        }
    }

    /// <summary>
    /// Fires a six-bullet spread. A stored shot is spent first, the tutorial costs nothing, and a
    /// bought shot costs 250 coins. The 0.15 s debounce starts even when the shot fails.
    /// </summary>
    public void ShootBooster()
    {
        if (isDead || shoot_booster_delay > 0.0f)
        {
            return;
        }

        shoot_booster_delay = 0.15f;

        bool canShoot = false;

        bool enoughBoosters = shoots > 0;
        if (enoughBoosters || Game.Instance.tutorial)
        {
            canShoot = true;
        }
        else if (!menumode)
        {
            // With no shots left, a shot costs 250 coins (none is bought in the menu, where none
            // fires). If the player cannot pay, the game pauses and opens the gold popup.
            bool isBought500 = ShopManager.ModCoins(-250);
            if (isBought500)
            {
                canShoot = true;
                if (null != UnityAnalyticsIntegration.Instance)
                {
                    UnityAnalyticsIntegration.Instance.TrackPowerUpBuy("additional_shot");
                }
            }
            else
            {
                // Stops game time while the gold popup is open.
                Time.timeScale = 0;
                Hud.Instance.shop.main = null;
                Hud.Instance.popup_gold.gameObject.SetActive(true);
            }
        }

        // In the menu, nothing fires even if a stored shot was available.
        if (menumode)
        {
            return;
        }

        if (canShoot)
        {
            was_shot = true;
			if (shoots > 0 && !Game.Instance.tutorial)
            {
				shoots--;
                Hud.Instance.shoots.text = shoots.ToString();
                if (shoots <= 0)
                {
                    Hud.Instance.buy_shoots_icon.SetActive(true);
                    Hud.Instance.shoots.gameObject.SetActive(false);
                }
                else
                {
                    Hud.Instance.buy_shoots_icon.SetActive(false);
                    Hud.Instance.shoots.gameObject.SetActive(true);
                }
            }

            // Six bullets leave the current launcher with fixed rot values; this burst does not
            // advance launcherpos_cnt.
            for (int i = 0; i < 6; ++i)
            {
                GameObject go = (GameObject)GameObject.Instantiate(prefab_bullets[bullet_type],
                                                                   launcherpos[launcherpos_cnt].position,
                                                                   Quaternion.identity);

                Bullet b = go.GetComponent<Bullet>();
                if (i == 0)
                {
                    b.rot = 0;
                }
                if (i == 1)
                {
                    b.rot = -0.087222222f;
                }
                if (i == 2)
                {
                    b.rot = 0.087222222f;
                }
                if (i == 3)
                {
                    b.rot = 0.26166666f;
                }
                if (i == 4)
                {
                    b.rot = 0.087222222f;
                }
                if (i == 5)
                {
                    b.rot = -0.26166666f;
                }

            }
        }
    }

    /// <summary>
    /// Loads jetpack tuning from PlayerPrefs, with defaults equal to the ControlType field
    /// defaults.
    /// </summary>
    void ReadAndApplyDefaultSettings(ControlType control)
    {
        control.jet_gravity = PlayerPrefs.GetFloat("gravitySlider", -0.35f);
        control.jet_force = PlayerPrefs.GetFloat("jetforceSlider", 60.0f);
        control.jet_damping = PlayerPrefs.GetFloat("dampeningSlider", 2.45f);
        control.jet_launchforce = PlayerPrefs.GetFloat("launchSlider", 10.0f);
    }

    /// <summary>
    /// Starts the death sequence: input is disabled, the magnet stops, nearby enemies are cleared
    /// and the explosions show. Two landing points are searched on roofs, and the player tweens
    /// with DOTween to the first over 0.7 s.
    /// </summary>
    void PlayDeadAnim()
    {
        isDead = true;

        timer_magnet = 0;

        Game.Instance.ClearNearbyBacterias();

        for (int i = 0; i < death_explosion_particles.Length; ++i)
        {
            death_explosion_particles[i].SetActive(true);
        }

        Hud.Instance.gamebutton_Shoot_Booster_left.disabled = true;
        Hud.Instance.gamebutton_Shoot_Booster_right.disabled = true;
        
        SpriteRenderer[] sprites = SpriteRenderer.FindObjectsOfType<SpriteRenderer>();

        deathAnimPos = cachedTransform.position;
        deathAnimPos.x += 4;
        deathAnimPos.y = DEATH_DEFAULT_OFFSET_Y;
        parachuteDeathAnimPos = cachedTransform.position;
        parachuteDeathAnimPos.x += 6;
        parachuteDeathAnimPos.y = DEATH_DEFAULT_OFFSET_Y;

        GameObject go = null;
        float step = 0.16f;
        bool dp = false;
        bool dpp = false;
        // Only sprites tagged Roof or RoofHigh are checked, and the search ends once both landing
        // points are found.
        for (int i = 0; i < sprites.Length; ++i)
        {
            if (dp && dpp)
                break;

            go = sprites[i].gameObject;
            if (!go.CompareTag("Roof") && !go.CompareTag("RoofHigh"))
                continue;
            BoxCollider2D[] cld = go.GetComponents<BoxCollider2D>();
            BoxCollider2D cl = null;
            for (int j = 0; j < cld.Length; ++j)
            {
                if (dp && dpp)
                    break;

                cl = cld[j];

                // Skips a collider that ends left of the point, or one that starts left of it but
                // ends more than 10 units beyond it.
                if (deathAnimPos.x > cl.bounds.max.x
                    || (deathAnimPos.x + 10.0f) < cl.bounds.max.x
                        && deathAnimPos.x > cl.bounds.min.x)
                    continue;

                // Tries 11 points 0.16 units apart, covering 1.6 units. The first point inside a
                // collider lands on its top + 0.4, centred on its x.
                for (int k = 0; k <= 10; ++k)
                {
                    if (!dp)
                    {
                        if (deathAnimPos.x + k * step <= cl.bounds.max.x)
                        {
                            if (deathAnimPos.x + k * step >= cl.bounds.min.x)
                            {
                                deathAnimPos.y = cl.bounds.max.y + 0.4f;
                                deathAnimPos.x = cl.transform.position.x;
                                dp = true;
                            }
                        }
                    }

                    // The parachute point is kept at or right of the death point and searched
                    // again from there.
                    if (dp && parachuteDeathAnimPos.x < deathAnimPos.x)
                    {
                        parachuteDeathAnimPos.x = deathAnimPos.x;
                        dpp = false;
                    }

                    if (!dpp && dp)
                    {
                        if (parachuteDeathAnimPos.x + k * step <= cl.bounds.max.x)
                        {
                            if (parachuteDeathAnimPos.x + k * step >= cl.bounds.min.x)
                            {
                                parachuteDeathAnimPos.y = cl.bounds.max.y + 0.4f;
                                parachuteDeathAnimPos.x = cl.transform.position.x;
                                dpp = true;
                            }
                        }
                    }

                    if (dp && dpp)
                        break;
                }
            }
        }
        // With no roof found, the player lands on the ground: -4.3, or -4.56 on level 5.
        if (!dp)
        {
            deathAnimPos.y = - 4.3f;

            if (int.Parse(Application.loadedLevelName.Replace("game_garfield_district_", string.Empty)) == 5)
            {
                deathAnimPos.y = -4.56f;
            }
        }
        if (!dpp)
        {
            parachuteDeathAnimPos.y = deathAnimPos.y;
        }

        // Crossfades the animation the caller put in newanim: the enemy death or the knock.
        anm = newanim;
        newanim = null;
        if (ctrl_current != null && animator)
        {
            animator.CrossFade(anm, 0.1f);
        }
        cachedTransform.DOMove(deathAnimPos, 0.7f);

        if (ctrl_current.effect_propulsors != null)
        {
            for (int i = 0; i < ctrl_current.effect_propulsors.Length; ++i)
            {
                ctrl_current.effect_propulsors[i].enableEmission = false;
            }
        }
        StopSound();
    }

    /// <summary>
    /// Crossfades at once; FixedUpdateBase later adopts newanim as the current animation.
    /// </summary>
    public void PlayAnimation(string animToPlay)
    {
        newanim = animToPlay;
        if (ctrl_current != null && animator)
            animator.CrossFade(newanim, 0.1f);
    }

    public void PlayIdleAnimation()
    {
        PlayAnimation("idle");
        if (!Game.Instance.tutorial)
        {
            Hud.Instance.gamebutton_Shoot_Booster_left.disabled = false;
            Hud.Instance.gamebutton_Shoot_Booster_right.disabled = false;
        }
    }

    void MakePlayerTransformationTo(PlayerTransformation transformTo)
    {
        currentTransformation = transformTo;
        PlayTransformationAnimation();
    }

    void PlayTransformationAnimation()
    {
        if (currentTransformation == PlayerTransformation.JETPACK_SHOOTING) // made transform to shooting mode
        {
            SwitchGameMode(true, true, 0);
        }
        else // made transform back to normal mode
        {
            SwitchGameMode(false, false, 0);
        }
    }

    /// <summary>
    /// Fires one volley when shottimer drops below zero. Type 0 fires one bullet, type 1 fires
    /// three cycling through three angles, and type 2 fires two mirrored pairs at one and two
    /// spread steps that move forward. The launcher alternates between volleys.
    /// </summary>
    void ShootBullets()
    {
        if (shottimer < 0 && !bosswilldown)
        {
            if (launcherpos != null && launcherpos.Length > 0)
            {
                if (one_time_sfx.Length > bullet_type && one_time_sfx[bullet_type])
                {
                    // ignore
                }
                else
                {
                    PlaySound(sfx_fire[bullet_type]);
                }
                if (bullet_type == 0)
                {
                    GameObject go = (GameObject)GameObject.Instantiate(prefab_bullets[bullet_type],
                                                                       launcherpos[launcherpos_cnt].position,
                                                                       Quaternion.identity);

                }
                if (bullet_type == 1)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        bullet_cnt = (bullet_cnt + 1) % 3;
                        GameObject go = (GameObject)GameObject.Instantiate(prefab_bullets[bullet_type],
                                                                           launcherpos[launcherpos_cnt].position,
                                                                           Quaternion.identity);

                        Bullet b = go.GetComponent<Bullet>();
                        if (bullet_cnt == 0)
                        {
                            b.rot = 0;
                        }
                        if (bullet_cnt == 1)
                        {
                            b.rot = -0.087222222f;
                        }
                        if (bullet_cnt == 2)
                        {
                            b.rot = 0.087222222f;
                        }
                    }
                }
                if (bullet_type == 2)
                {
                    for (int i = 0; i < 2; ++i)
                    {
                        bullet_cnt = (bullet_cnt + 1) % 2;
                        for (int j = 0; j < 2; ++j)
                        {
                            GameObject go = (GameObject)GameObject.Instantiate(prefab_bullets[bullet_type],
                                                                               launcherpos[launcherpos_cnt].position,
                                                                               Quaternion.identity);

                            Bullet b = go.GetComponent<Bullet>();
                            b.moveforward = true;
                            if (j == 0)
                            {
                                b.rot = -0.087222222f * (bullet_cnt + 1);
                            }
                            if (j == 1)
                            {
                                b.rot = 0.087222222f * (bullet_cnt + 1);
                            }
                        }
                    }
                }

                launcherpos_cnt = (launcherpos_cnt + 1) % launcherpos.Length;
            }

            // Adding rather than resetting carries the overshoot: -0.01 + 0.2 gives 0.19.
            shottimer += RateOfFire[bullet_type];

        }
    }

    void finishChallenge()
    {
    }

    /// <summary>
    /// Records the outcome in PlayerPrefs and waits one second of scaled time. It then sets
    /// menumode and shows the result window, reusing the existing one if present.
    /// </summary>
    IEnumerator ShowEndFinalShooting()
    {
        isGameEnded = true;

        PlaySound(end_jetpack);

        if (lost_final_shooting)
        {
            PlayerPrefs.SetInt("district_discount", 1); // discount
            PlayerPrefs.SetInt("show_final_shooting", 2); // 0 if showed
        }
        else
        {
            bool r = true;
            PlayerPrefs.SetInt("district_won_" + Player.Instance.CurrentLvl, 1);
            PlayerPrefs.Save();

            // When all five districts are won and the diploma has not been shown, the result flag
            // is 3; otherwise it is 1.
            for (int i = 1; i <= 5; ++i)
            {
                r = r && (PlayerPrefs.GetInt("district_won_" + i, 0) == 1);
            }

            if (r && PlayerPrefs.GetInt("diploma_shown") == 0)
            {
                PlayerPrefs.SetInt("show_final_shooting", 3); // 0 if showed
            }
            else
            {
                PlayerPrefs.SetInt("show_final_shooting", 1); // 0 if showed
            }
        }
        yield return new WaitForSeconds(1.0f);
        menumode = true;

        if (null == MenuResult.Instance)
        {
            Hud.Instance.CreateGameResultWindow();
        }
        else
        {
            MenuResult.Instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only a death by "laser" costs a gem, and only if at least one is held.
    /// </summary>
    private void RemoveGem(string death_from = null)
    {
        if (string.IsNullOrEmpty(death_from))
            return;

        if (death_from == "laser" && ShopManager.GetGems() > 0)
        {
            ShopManager.ModGems(-1);
            Hud.Instance.ShowMinusGem();
        }
    }

    /// <summary>
    /// Tops gems up to 3: with 1 gem it adds 2, freezes time and shows the popup. With 3 or more it
    /// adds nothing and resumes time.
    /// </summary>
    public void CheckMinGemsCount()
    {
        int addGems = 0;
        while (ShopManager.GetGems() + addGems < 3)
        {
            ++addGems;
        }

        if (addGems > 0)
        {
            ShopManager.ModGems(addGems);

            Time.timeScale = 0;
            Hud.Instance.CreateGivesGemsPopup(addGems);
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }
}
