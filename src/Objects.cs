/*
 * Level triggers that fire once when the living, non-flying player touches them: a teleport, a
 * spring, or a gate that switches between running and shooting mode. Entry and stay run the same
 * check, and the activated flag limits each object to one use. Animation, particles and sound play
 * before the effect.
 */
using UnityEngine;

public class Objects : MonoBehaviour
{
    public enum Objtypes
    {
        TELEPORT,
        SPRING,
        SWITCH_GAMEMODE
    }

    public Objtypes type;

    public AudioClip sfx_activate;
    public AnimationClip anm_activate;
    public ParticleSystem effect_activate;
    public GameObject gfx_model;

    /// <summary>
    /// Player x at the last mode-switch gate, shared by all objects; starts at -750.
    /// </summary>
    public static float prevgate = -750;

    Player pl;
    bool activated;

    void Start()
    {
        pl = Player.Instance;
    }

    void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        CheckCollision(other);
    }

    /// <summary>
    /// Also checked while staying in the trigger, so an object can still fire if the player was
    /// dead or flying on entry, or rising onto a spring. activated keeps it to one use.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        CheckCollision(other);
    }

    void CheckCollision(Collider2D other)
    {
        // A spring fires only while the player is not rising, so jumping up through it does
        // nothing.
        if (!activated && other.gameObject == pl.gameObject && !pl.isDead && !pl.isFly()
            && (type != Objtypes.SPRING || pl.body.velocity.y <= 0))
        {
            if (gfx_model != null && anm_activate != null)
            {
                gfx_model.GetComponent<Animation>().CrossFade(anm_activate.name, 0.1f);
            }

            activated = true;
            if (effect_activate != null)
            {
                effect_activate.Play();
            }
            PlaySound(sfx_activate);
            switch (type)
            {
                case Objtypes.TELEPORT:
                    pl.LaunchTeleport();
                    break;

                case Objtypes.SPRING:
                    if(pl.body.velocity.y <= 0) {
                        pl.ForceJump(27.0f);
                    }
                    break;

                case Objtypes.SWITCH_GAMEMODE:
                    if (!pl.isDead)
                    {
                        prevgate = pl.cachedTransform.position.x;
                        // The gate's object name must parse as an integer, which is passed to
                        // SwitchGameMode; the gate then destroys itself.
                        pl.SwitchGameMode(!pl.shooting_mode, true, int.Parse(name));
                        Destroy(gameObject);
                    }
                    break;
            }
        }
    }
}
