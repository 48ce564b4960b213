/*
 * Moves the camera along x behind the player each frame and scrolls four arrays of looping
 * background tiles plus one billboard by the camera's per-frame movement times each layer's speed
 * factor. Update consumes the player's shake flags, calls StepCamera, then adds a vertical shake
 * on top of the position StepCamera chose. StepCamera stores the frame's x change in dlt, which
 * every move method reads, so they must run after it in the same step. Start must run first, since
 * it caches the player and the last tile of each layer.
 */
using UnityEngine;
using System;

public class FollowCamera : MonoBehaviour
{
    public Vector3 offset;
    public Vector3 constraint;
    public float shooting_offset;

    [HideInInspector]
    public Vector3 str;

    Transform last_bg_pref;
    public Transform[] bg_prefabs;
    public float speed_bg_prefabs;
    Transform last_back_pref;
    public BGsTextureSwitcher[] back_prefab_bgs;
    public float speed_back_prefabs;
    Transform last_mid_pref;
    public BGsTextureSwitcher[] mid_prefabs;
    public float speed_mid_prefabs;
    Transform last_fore_pref;
    public BGsTextureSwitcher[] fore_prefabs;
    public float speed_fore_prefabs;
    public FBRandomPicture bill_prefabs;
    public float speed_bill_prefabs;

    private float smallshake;
    private Player pl;
    private float shakeamptimer = 0f;
    float strXoffset = 10.5f;

    private Transform cachedTransform;
    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;
        // A sleep timeout of -1 keeps the device screen from dimming while playing.
        Screen.sleepTimeout = -1;
        cachedTransform = transform;
        pl = Player.Instance;
        // str is the rest position restored when a shake ends: y is 0 and x starts 10.5 ahead of
        // offset.x plus the player's x, e.g. player at 3 and offset.x 2 gives 15.5.
        str = cachedTransform.position;
        str.y = 0;
        str.x = offset.x;
        str.x += strXoffset;
        str.x += pl.cachedTransform.position.x;
        cachedTransform.position = str;

        // Each layer's last element starts as the tail that wrapped tiles are placed after; an
        // empty array makes Length - 1 index out of range.
        last_bg_pref = bg_prefabs[bg_prefabs.Length - 1];
        last_back_pref = back_prefab_bgs[back_prefab_bgs.Length - 1].cachedTransform;
        last_mid_pref = mid_prefabs[mid_prefabs.Length - 1].cachedTransform;
        last_fore_pref = fore_prefabs[fore_prefabs.Length - 1].cachedTransform;
    }

    /// <summary>
    /// Shared scratch values; dlt holds the camera's x change for the current step and is read by
    /// every move method.
    /// </summary>
    Vector3 pos;
    Vector3 trg;
    float dlt;
    void StepCamera(float delta)
    {
        trg         = pl.cachedTransform.position;
        trg         += offset;
        trg.x       += strXoffset;

        if(pl.shooting_mode) {
            trg.x       += shooting_offset;
        }

        pos         = cachedTransform.position;
        dlt         = pos.x;

        // While the player is more than 7 units left of the camera, x eases toward the target by a
        // fraction of the gap, e.g. gap 10, constraint.x 3, delta 1/60 and speed 5 give
        // 10*3*(1/60)*6/6 = 0.5 per frame; otherwise x snaps to the player plus 7, so the camera
        // stays at least 7 units ahead.
        if(pl.cachedTransform.position.x < pos.x - 7f) {
            pos.x       += (trg.x - cachedTransform.position.x) * constraint.x * delta * (pl.speed + 1f) / 6f;
        } else {
            pos.x       = pl.cachedTransform.position.x + 7f;
        }

        // Shooting mode lifts the camera to y 1000, and str.y copies the choice so a shake reset
        // returns to the same height.
        if(pl.shooting_mode) {
            pos.y       = 1000;
        } else {
            pos.y       = 0;
        }

        str.y = pos.y;
        // dlt becomes old x minus new x, so moving right by 0.5 gives -0.5 and each layer shifts
        // left by 0.5 times its speed.
        dlt -= pos.x;

        cachedTransform.position = pos;

        moveBgBg();
        moveBackBg();
        moveMidBg();
        moveForeBg();
        moveBillBg();
    }

    /// <summary>
    /// Loop counter shared by all move methods.
    /// </summary>
    int i = 0;

    void Update() {

        // Paused frames skip everything, leaving shake timers and the start lead unchanged.
        if(Time.timeScale == 0) return;
        if(pl.smallshake) {
            pl.smallshake = false ;

            shakeamptimer = 0.2f;
        }

        // Checked after the small shake, so when both flags are set in one frame the longer 0.9
        // second shake wins.
        if(pl.bigshake) {
            pl.bigshake = false ;

            shakeamptimer = 0.9f;
        }

        StepCamera(Time.smoothDeltaTime);

        // At rest the timer is 0, so this branch still runs each frame and snaps the camera back
        // to str's height if it has left it.
        if(shakeamptimer>=0) {
            shakeamptimer -= Time.deltaTime ;
            if(shakeamptimer <=0) {
                shakeamptimer = 0 ;

                if(cachedTransform.position.y!=str.y) {
                    str.x = cachedTransform.position.x;
                    cachedTransform.position = str;
                }

            } else {
                // Noise only lifts upward, up to half the remaining time, e.g. 0.45 units at the
                // start of a 0.9 second shake, shrinking as the timer runs out.
                Vector3 noise = Vector3.zero;
                noise.y = UnityEngine.Random.Range(0f, 1f) * 0.5f * shakeamptimer;
                str.x = cachedTransform.position.x;
                cachedTransform.position = str;
                cachedTransform.position = noise + cachedTransform.position;
            }



        }

        // The 10.5 start lead decays at 6 units per second and is gone after 1.75 seconds, easing
        // the target back to the player plus offset.
        strXoffset -= Time.deltaTime * 6 ;
        if(strXoffset <0) strXoffset = 0;
    }



    void moveBgBg() {
        i = 0;
        while (i < bg_prefabs.Length) {
            pos = bg_prefabs[i].localPosition;
            // A tile that scrolls past -27.3 is placed 27.3 past the current last tile and becomes
            // the new last, so the tiles cycle without gaps as long as that width matches the tile
            // spacing. A last tile earlier in the array has had this frame's shift already, so the
            // placed tile does not take it twice.
            if (pos.x < -27.3f) {
                pos.x = last_bg_pref.localPosition.x + 27.3f;
                if (Array.IndexOf(bg_prefabs, last_bg_pref) < i) pos.x -= dlt * speed_bg_prefabs;
                last_bg_pref = bg_prefabs[i];
            }
            pos.x += dlt * speed_bg_prefabs ;
            bg_prefabs[i].localPosition = pos;
            i++;
        }
    }

    /// <summary>
    /// Same wrap as the far layer with a 10.24 tile width and a -20 threshold; OnRelocate runs
    /// before the tile moves, and since the last tile is kept as a Transform, its index is found
    /// through its BGsTextureSwitcher component.
    /// </summary>
    void moveBackBg() {
        i = 0;
        while (i < back_prefab_bgs.Length) {

            pos = back_prefab_bgs[i].cachedTransform.localPosition;
            if (pos.x < -20f) {
                back_prefab_bgs[i].OnRelocate();
                pos.x = last_back_pref.localPosition.x + 10.24f;
                if (Array.IndexOf(back_prefab_bgs, last_back_pref.GetComponent<BGsTextureSwitcher>()) < i) pos.x -= dlt * speed_back_prefabs;
                last_back_pref = back_prefab_bgs[i].cachedTransform;
            }
            pos.x += dlt * speed_back_prefabs ;
            back_prefab_bgs[i].cachedTransform.localPosition = pos;
            i++;
        }
    }

    /// <summary>
    /// Middle layer: 5.12 tile width and a -15 threshold.
    /// </summary>
    void moveMidBg() {
        i = 0;
        while (i < mid_prefabs.Length) {
            pos = mid_prefabs[i].cachedTransform.localPosition;
            if (pos.x < -15f) {
                mid_prefabs[i].OnRelocate();
                pos.x = last_mid_pref.localPosition.x + 5.12f;
                if (Array.IndexOf(mid_prefabs, last_mid_pref.GetComponent<BGsTextureSwitcher>()) < i) pos.x -= dlt * speed_mid_prefabs;
                last_mid_pref = mid_prefabs[i].cachedTransform;
            }
            pos.x += dlt * speed_mid_prefabs ;
            mid_prefabs[i].cachedTransform.localPosition = pos;
            i++;
        }
    }

    /// <summary>
    /// Front layer: 7.68 tile width and a -15 threshold.
    /// </summary>
    void moveForeBg() {
        i = 0;
        while (i < fore_prefabs.Length) {
            pos = fore_prefabs[i].cachedTransform.localPosition;
            if (pos.x < -15f) {
                fore_prefabs[i].OnRelocate();
                pos.x = last_fore_pref.localPosition.x + 7.68f;
                if (Array.IndexOf(fore_prefabs, last_fore_pref.GetComponent<BGsTextureSwitcher>()) < i) pos.x -= dlt * speed_fore_prefabs;
                last_fore_pref = fore_prefabs[i].cachedTransform;
            }
            pos.x += dlt * speed_fore_prefabs ;
            fore_prefabs[i].cachedTransform.localPosition = pos;
            i++;
        }
    }

    /// <summary>
    /// A single billboard that jumps from beyond -50 back to 50, skipped when unassigned.
    /// </summary>
    void moveBillBg() {
        if(null == bill_prefabs) {
            return;
        }
        pos = bill_prefabs.cachedTransform.localPosition;
        if (pos.x < -50f) {
            bill_prefabs.OnRelocate();
            pos.x = 50f;
        }
        pos.x += dlt * speed_bill_prefabs ;
        bill_prefabs.cachedTransform.localPosition = pos;
    }
}
