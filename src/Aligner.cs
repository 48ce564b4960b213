/*
 * Each frame moves the object so its x or y sits a fixed offset inside the camera's viewport
 * edges, leaving z and any unaligned axis unchanged; the camera defaults to the main camera.
 */
using UnityEngine;

[AddComponentMenu("Common/Aligner")]
public class Aligner : MonoBehaviour {
    public enum ALIGNS_H { NONE, LEFT, RIGHT }
    public enum ALIGNS_V { NONE, TOP, BOTTOM }

    public Camera align_camera;
    public ALIGNS_H horizontal_align;
    public float offsetH;

    public ALIGNS_V vertical_align;
    public float offsetV;

    // Use this for initialization
    void Start() {
        if(align_camera == null) {
            align_camera = Camera.main;
        }
    }

    // Update is called once per frame
    void Update() {
        if (horizontal_align != ALIGNS_H.NONE || vertical_align != ALIGNS_V.NONE) {
            var pos = transform.position;

            // Viewport (0,0) and (1,1) give the bottom-left and top-right world corners. With an
            // orthographic camera at the origin, size 5 and a 16:9 view, LEFT with offsetH 1 gives
            // x = -8.89 + 1 = -7.89.
            var posmin = align_camera.ViewportToWorldPoint(Vector3.zero);
            var posmax = align_camera.ViewportToWorldPoint(Vector3.one);

            if (horizontal_align == ALIGNS_H.LEFT) {
                pos.x = posmin.x + offsetH;
            }
            if (horizontal_align == ALIGNS_H.RIGHT) {
                pos.x = posmax.x - offsetH;
            }
            if (vertical_align == ALIGNS_V.BOTTOM) {
                pos.y = posmin.y + offsetV;
            }
            if (vertical_align == ALIGNS_V.TOP) {
                pos.y = posmax.y - offsetV;
            }

            var cur_pos = transform.position;
            if (cur_pos.x != pos.x || cur_pos.y != pos.y || cur_pos.z != pos.z) {
                transform.position = pos;
            }

        }
    }
}
