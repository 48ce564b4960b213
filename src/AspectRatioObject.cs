using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adjusts scale and position by aspect ratio. The offset comes from children's offsets, from a
/// fixed per-ratio offset, or from a per-axis scale of the start position, with optional
/// screen-edge alignment.
/// </summary>
[AddComponentMenu("Common/AspectR Object")]
public class AspectRatioObject : MonoBehaviour {

    public enum ALIGNS_H { NONE, LEFT, RIGHT }
    public enum ALIGNS_V { NONE, TOP, BOTTOM }

    public Vector3 pos_scale_4_3 = Vector3.one;
    public Vector3 pos_scale_3_2 = Vector3.one;
    public Vector3 pos_scale_16_10 = Vector3.one;
    public Vector3 pos_scale_16_9 = Vector3.one;

    public bool use_native_offset;
    public bool scale_offset_the_childs;
    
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
        float pOrientation = (float)Screen.width / (float)Screen.height;
        float eps_43_delta = Mathf.Abs(eps_43 - pOrientation);
        float eps_32_delta = Mathf.Abs(eps_32 - pOrientation);
        float eps_1610_delta = Mathf.Abs(eps_1610 - pOrientation);
        float eps_169_delta = Mathf.Abs(eps_169 - pOrientation);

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

        // Children's start positions are captured once and indexed by child order. This assumes
        // children keep the same count and order.
        for (int i = 0; i < transform.childCount; i++) {
            childpos.Add( transform.GetChild(i).localPosition );
        }
    }

    // Update is called once per frame
    void Update() {

        if(need_scale) {
            var asss = transform.localScale;
            var temp_defscl_b = defscl;
            switch (ar) {
                case AR_43:
                    temp_defscl_b *= scale_4_3;
                    break;
                case AR_32:
                    temp_defscl_b *= scale_3_2;
                    break;
                case AR_1610:
                    temp_defscl_b *= scale_16_10;
                    break;
                case AR_169:
                    temp_defscl_b *= scale_16_9;
                    break;
            } // end switch (ar)
            // Only the x component is compared, so a change in y or z alone is not reapplied.
            if (asss.x != temp_defscl_b.x) {
                transform.localScale = temp_defscl_b;
            }
        }

        var temp_posb = Vector3.zero;

        if (scale_offset_the_childs) {
            for (int i = 0; i < transform.childCount; i++) {
                // Each child's start position is scaled per axis. Example: (2,1,0) scaled by
                // (1.5,1,1) gives (3,1,0).
                temp_posb = childpos[i];
                switch (ar) {
                    case AR_43:
                        temp_posb.Scale(pos_scale_4_3);
                        break;
                    case AR_32:
                        temp_posb.Scale(pos_scale_3_2);
                        break;
                    case AR_1610:
                        temp_posb.Scale(pos_scale_16_10);
                        break;
                    case AR_169:
                        temp_posb.Scale(pos_scale_16_9);
                        break;
                } // end switch(ar)

                var eeps_1 = transform.GetChild(i).localPosition;
                if (eeps_1.x != temp_posb.x || eeps_1.y != temp_posb.y || eeps_1.z != temp_posb.z) {
                    transform.GetChild(i).localPosition = temp_posb;
                }
            }
        } else if (use_native_offset) {
            if(transform_local) {
                defpos_loc = Vector3.zero;
            }

            switch (ar) {
                case AR_43:
                    // In this branch the pos_scale vectors act as additive offsets, not scale
                    // factors.
                    temp_posb = pos_scale_4_3;
                    break;
                case AR_32:
                    temp_posb = pos_scale_3_2;
                    break;
                case AR_1610:
                    temp_posb = pos_scale_16_10;
                    break;
                case AR_169:
                    temp_posb = pos_scale_16_9;
                    break;
            } // end switch(ar)
            if(transform_local) {
                temp_posb = temp_posb + defpos_loc;
            } else {
                temp_posb = temp_posb + defpos;
            }

        } else {
            if (transform_local) {
                temp_posb = defpos_loc;
            } else {
                temp_posb = defpos;
            }
            switch (ar) {
                case AR_43:
                    temp_posb.Scale(pos_scale_4_3);
                    break;
                case AR_32:
                    temp_posb.Scale(pos_scale_3_2);
                    break;
                case AR_1610:
                    temp_posb.Scale(pos_scale_16_10);
                    break;
                case AR_169:
                    temp_posb.Scale(pos_scale_16_9);
                    break;
            } // end switch (ar)
        }

        if (!scale_offset_the_childs) {
            if(transform_local) {
                // Alignment works in world space, so it is refused together with local
                // positioning. The error is logged every frame.
                if(horizontal_align!= ALIGNS_H.NONE || vertical_align != ALIGNS_V.NONE) {
                    Debug.LogError("AspectRatioObject ERROR: 'transform_local' + 'align' is not compatible!");
                    return;
                }
            }

            if (transform_local) {
                //optimize
                var cccc = transform.localPosition;
                if (cccc.x != temp_posb.x || cccc.y != temp_posb.y || cccc.z != temp_posb.z) {
                    transform.localPosition = temp_posb;
                }
            } else if (horizontal_align != ALIGNS_H.NONE || vertical_align != ALIGNS_V.NONE) {
                Vector3 posmin = Vector3.zero;
                Vector3 posmax = Vector3.zero;

                posmin = align_camera.ViewportToWorldPoint(Vector3.zero);
                posmax = align_camera.ViewportToWorldPoint(Vector3.one);

                if (horizontal_align == ALIGNS_H.LEFT) {
                    temp_posb.x = posmin.x + offsetH;
                }
                if (horizontal_align == ALIGNS_H.RIGHT) {
                    temp_posb.x = posmax.x - offsetH;
                }
                if (vertical_align == ALIGNS_V.BOTTOM) {
                    temp_posb.y = posmin.y + offsetV;
                }
                if (vertical_align == ALIGNS_V.TOP) {
                    temp_posb.y = posmax.y - offsetV;
                }
                var cc2cc = transform.position;
                if (cc2cc.x != temp_posb.x || cc2cc.y != temp_posb.y || cc2cc.z != temp_posb.z) {
                    transform.position = temp_posb;
                }
            }
        }
    }
}
