/*
 * Picks one of four inspector values by the screen's aspect ratio, measured once in Start, and
 * writes it every frame to the camera as orthographic size or, for a perspective camera, as field
 * of view. The measured ratio is also handed to ChallengeManager when one exists.
 */
using UnityEngine;


[AddComponentMenu("Common/AspectR Camera")]
public class AspectRatioCamera : MonoBehaviour {
    public float fov_osize_4_3 = 45;
    public float fov_osize_3_2 = 45;
    public float fov_osize_16_10 = 45;
    public float fov_osize_16_9 = 45;

    int ar;
    float deffov;
    Camera c;

    // Use this for initialization
    void Start() {
        c = GetComponent<Camera>();
        // The ratio is not measured again, so a later resize keeps the old choice.
        ar = AspectRatioObject.CalculateAspect();
        if (null != ChallengeManager.Instance) {
            ChallengeManager.Instance.ar = ar;
        }
    }

    // Update is called once per frame
    void Update() {
        // The same four fields serve both camera kinds, so their units follow the projection:
        // world half-height when orthographic, degrees otherwise.
        if (c.orthographic) {
            switch (ar) {
                case AspectRatioObject.AR_43:
                    c.orthographicSize = fov_osize_4_3;
                    break;
                case AspectRatioObject.AR_32:
                    c.orthographicSize = fov_osize_3_2;
                    break;
                case AspectRatioObject.AR_1610:
                    c.orthographicSize = fov_osize_16_10;
                    break;
                case AspectRatioObject.AR_169:
                    c.orthographicSize = fov_osize_16_9;
                    break;
            }
        } else {
            switch (ar) {
                case AspectRatioObject.AR_43:
                    c.fieldOfView = fov_osize_4_3;
                    break;
                case AspectRatioObject.AR_32:
                    c.fieldOfView = fov_osize_3_2;
                    break;
                case AspectRatioObject.AR_1610:
                    c.fieldOfView = fov_osize_16_10;
                    break;
                case AspectRatioObject.AR_169:
                    c.fieldOfView = fov_osize_16_9;
                    break;
            }
        }
    }
}
