/*
 * Adapts an object's scale and position to the screen's aspect ratio, chosen once in Start by
 * CalculateAspect, which other scripts also call. Start records the starting world position, local
 * position, scale and each child's local position; Update rebuilds the target every frame from
 * those recorded values, so the per-ratio vectors never compound. Position follows one of three
 * modes: scaling each child's position, adding a per-ratio offset, or scaling the object's own
 * position, and a world position can then be snapped to camera edges. Transforms are written only
 * when the value differs.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Common/AspectR Object")]
public class AspectRatioObject : MonoBehaviour {

    public enum ALIGNS_H { NONE, LEFT, RIGHT }
    public enum ALIGNS_V { NONE, TOP, BOTTOM }

    public Vector3 pos_scale_4_3 = Vector3.one;
    public Vector3 pos_scale_3_2 = Vector3.one;
    public Vector3 pos_scale_16_10 = Vector3.one;
    public Vector3 pos_scale_16_9 = Vector3.one;

    /// <summary>
    /// Treats the pos_scale vectors as offsets added to the recorded position instead of factors
    /// multiplying it.
    /// </summary>
    public bool use_native_offset;
    /// <summary>
    /// Applies the pos_scale vectors to each child's local position instead of this object's, and
    /// alignment is then skipped.
    /// </summary>
    public bool scale_offset_the_childs;
    
    /// <summary>
    /// Works on localPosition instead of position; may not be combined with an alignment.
    /// </summary>
    public bool transform_local;

    public Camera align_camera;
    public ALIGNS_H horizontal_align = ALIGNS_H.NONE;
    public float offsetH;

    public ALIGNS_V vertical_align = ALIGNS_V.NONE ;
    public float offsetV;

    public float scale_4_3 = 1;
    public float scale_3_2 = 1;
    public float scale_16_10 = 1;
    public float scale_16_9 = 1;

    public bool need_scale = false;

    Vector3 defscl;
    Vector3 defpos;
    Vector3 defpos_loc;

    int ar;    

    public const int AR_43 = 0;
    public const int AR_32 = 1;
    public const int AR_1610 = 2;
    public const int AR_169 = 3;

    /// <summary>
    /// One recorded local position per child present at Start, in child index order; Update reads
    /// it by the same index.
    /// </summary>
    List<Vector3> childpos;



    /// <summary>
    /// Returns the supported ratio closest to width/height. Example: 2560/1440 = 1.778 gives
    /// AR_169, and 1024/768 = 1.333 gives AR_43. A tie between 16:10 and 16:9 gives AR_1610; any
    /// other tie includes 3:2 and gives AR_32. Portrait screens have a ratio below 1, so they
    /// resolve to AR_43.
    /// </summary>
    public static int CalculateAspect() {
        int aspectRatio = AR_43;
        float eps_43 = 1.3333334f;
        float eps_32 = 1.500000f;
        float eps_1610 = 1.600000f;
        float eps_169 = 1.7777778f;
        float screen_ratio = (float)Screen.width / Screen.height;
        float eps_43_delta = Mathf.Abs(eps_43 - screen_ratio);
        float eps_32_delta = Mathf.Abs(eps_32 - screen_ratio);
        float eps_1610_delta = Mathf.Abs(eps_1610 - screen_ratio);
        float eps_169_delta = Mathf.Abs(eps_169 - screen_ratio);

        if (eps_43_delta < eps_169_delta && eps_43_delta < eps_1610_delta && eps_43_delta < eps_32_delta) {
            aspectRatio = AR_43;
        } else if (eps_1610_delta <= eps_169_delta && eps_1610_delta < eps_43_delta && eps_1610_delta < eps_32_delta) {
            aspectRatio = AR_1610;
        } else if (eps_169_delta < eps_43_delta && eps_169_delta < eps_1610_delta && eps_169_delta < eps_32_delta) {
            aspectRatio = AR_169;
        } else {
            aspectRatio = AR_32;
        }

        return aspectRatio;
    }

    // Use this for initialization
    void Start() {

        ar= CalculateAspect();

        defpos = transform.position;
        // The local position, used with transform_local. With native offset, it is replaced by
        // zero in Update.
        defpos_loc = transform.localPosition;

        defscl = transform.localScale;
        LoadChilds();
    }

    void LoadChilds() {
        childpos = new List<Vector3>();

        for (int i = 0; i < transform.childCount; i++) {
            childpos.Add( transform.GetChild(i).localPosition );
        }
    }

    // Update is called once per frame
    void Update() {

        // Example: a recorded scale of (1,1,1) with scale_16_9 1.5 becomes (1.5,1.5,1.5) on a 16:9
        // screen. Only x is compared, so a change to y or z alone is not written back.
        if(need_scale) {
            var cur_scale = transform.localScale;
            var new_scale = defscl;
            switch (ar) {
                case AR_43:
                    new_scale *= scale_4_3;
                    break;
                case AR_32:
                    new_scale *= scale_3_2;
                    break;
                case AR_1610:
                    new_scale *= scale_16_10;
                    break;
                case AR_169:
                    new_scale *= scale_16_9;
                    break;
            } // end switch (ar)
            if (cur_scale.x != new_scale.x) {
                transform.localScale = new_scale;
            }
        }

        var new_pos = Vector3.zero;

        // Scale is componentwise: a child recorded at (2,1,0) with pos_scale_4_3 (0.5,1,1) moves
        // to (1,1,0).
        if (scale_offset_the_childs) {
            for (int i = 0; i < transform.childCount; i++) {
                new_pos = childpos[i];
                switch (ar) {
                    case AR_43:
                        new_pos.Scale(pos_scale_4_3);
                        break;
                    case AR_32:
                        new_pos.Scale(pos_scale_3_2);
                        break;
                    case AR_1610:
                        new_pos.Scale(pos_scale_16_10);
                        break;
                    case AR_169:
                        new_pos.Scale(pos_scale_16_9);
                        break;
                } // end switch(ar)

                var cur_child_pos = transform.GetChild(i).localPosition;
                if (cur_child_pos.x != new_pos.x || cur_child_pos.y != new_pos.y || cur_child_pos.z != new_pos.z) {
                    transform.GetChild(i).localPosition = new_pos;
                }
            }
        } else if (use_native_offset) {
            // Zeroing the base makes the ratio vector the absolute local position, e.g.
            // pos_scale_16_9 (1,2,0) puts the object at local (1,2,0).
            if(transform_local) {
                defpos_loc = Vector3.zero;
            }

            switch (ar) {
                case AR_43:
                    new_pos = pos_scale_4_3;
                    break;
                case AR_32:
                    new_pos = pos_scale_3_2;
                    break;
                case AR_1610:
                    new_pos = pos_scale_16_10;
                    break;
                case AR_169:
                    new_pos = pos_scale_16_9;
                    break;
            } // end switch(ar)
            if(transform_local) {
                new_pos = new_pos + defpos_loc;
            } else {
                // Example: a recorded world position (2,3,0) plus pos_scale_16_9 (0.5,0,0) gives
                // (2.5,3,0).
                new_pos = new_pos + defpos;
            }

        } else {
            // Default mode multiplies the recorded position: (2,3,0) scaled by (1.2,1,1) gives
            // (2.4,3,0), so an axis at zero stays at zero.
            if (transform_local) {
                new_pos = defpos_loc;
            } else {
                new_pos = defpos;
            }
            switch (ar) {
                case AR_43:
                    new_pos.Scale(pos_scale_4_3);
                    break;
                case AR_32:
                    new_pos.Scale(pos_scale_3_2);
                    break;
                case AR_1610:
                    new_pos.Scale(pos_scale_16_10);
                    break;
                case AR_169:
                    new_pos.Scale(pos_scale_16_9);
                    break;
            } // end switch (ar)
        }

        if (!scale_offset_the_childs) {
            if(transform_local) {
                // This check runs every frame, so the error repeats and no position is written for
                // as long as both are set.
                if(horizontal_align!= ALIGNS_H.NONE || vertical_align != ALIGNS_V.NONE) {
                    Debug.LogError("AspectRatioObject ERROR: 'transform_local' + 'align' is not compatible!");
                    return;
                }
            }

            if (transform_local) {
                //optimize
                var cur_pos = transform.localPosition;
                if (cur_pos.x != new_pos.x || cur_pos.y != new_pos.y || cur_pos.z != new_pos.z) {
                    transform.localPosition = new_pos;
                }
            } else if (horizontal_align != ALIGNS_H.NONE || vertical_align != ALIGNS_V.NONE) {
                // The aligned axes replace the ratio-based value with a viewport edge plus offset,
                // as in Aligner; the other axis keeps the ratio-based value.
                Vector3 posmin = align_camera.ViewportToWorldPoint(Vector3.zero);
                Vector3 posmax = align_camera.ViewportToWorldPoint(Vector3.one);

                if (horizontal_align == ALIGNS_H.LEFT) {
                    new_pos.x = posmin.x + offsetH;
                }
                if (horizontal_align == ALIGNS_H.RIGHT) {
                    new_pos.x = posmax.x - offsetH;
                }
                if (vertical_align == ALIGNS_V.BOTTOM) {
                    new_pos.y = posmin.y + offsetV;
                }
                if (vertical_align == ALIGNS_V.TOP) {
                    new_pos.y = posmax.y - offsetV;
                }
                var cur_pos = transform.position;
                if (cur_pos.x != new_pos.x || cur_pos.y != new_pos.y || cur_pos.z != new_pos.z) {
                    transform.position = new_pos;
                }
            }
        }
    }
}
