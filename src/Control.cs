/*
 * Polls the mouse and single-finger touch each frame into static fields that other scripts read:
 * whether a touch is held, began or ended this frame, its screen position, the object under it and
 * a swipe direction. Update clears the per-frame flags, reads the mouse and then the touch, and
 * turns changes in touch_on into press and release edges. It then raycasts through the GUI camera
 * and then through the camera on this object, and on release classifies the stroke from its
 * bounding box. Input is ignored for about one second after the component starts or a level loads.
 */
using UnityEngine;

[AddComponentMenu("Common/Control")]
public class Control : MonoBehaviour
{
    [HideInInspector] public float speed = 1.0f;
    [HideInInspector] public float MINSCALE = 1;
    [HideInInspector] public float MAXSCALE = 5;
    [HideInInspector] public float minPinchSpeed = 5.0F;
    [HideInInspector] public float varianceInDistances = 5.0F;
    
    [HideInInspector] public enum SWIPES
    {
        NOTHING,
        LEFT_2_RIGHT,
        RIGHT_2_LEFT,
        UP_2_DOWN,
        DOWN_2_UP,
        EVERYTHING
    }
    
    [HideInInspector] public static Camera GUICam;
    [HideInInspector] public static Camera RenderCam;
    [HideInInspector] public static bool DontUseRendercam;
    
    /// <summary>
    /// Object hit by the latest raycast, or null when nothing is touched or input is blocked.
    /// </summary>
    [HideInInspector] public static GameObject touching;
    [HideInInspector] public static Vector3 touching_pos;
    [HideInInspector] public static Vector2 touch;
    /// <summary>
    /// Same point as touch but with y measured from the top of the screen: y 100 on a 1920-high
    /// screen becomes 1820.
    /// </summary>
    [HideInInspector] public static Vector2 touchABS;
    [HideInInspector] public static bool touch_on;
    [HideInInspector] public static bool touch_press;
    [HideInInspector] public static bool touch_rel;
    [HideInInspector] public static bool back_press;
    [HideInInspector] public static SWIPES swipe;
    private static Vector2 swipe_str;
    private static Vector2 swipe_end;
    private static Vector2 swipe_min;
    private static Vector2 swipe_max;

    /// <summary>
    /// Seconds left during which input is ignored; counts down by frame time from 1 and is set back
    /// to 1 on each level load.
    /// </summary>
    private float blockall = 1;
    
    public Camera iGUICam;
    public bool iDontUseRendercam;
    public static int gui_layer;

    //-----------------------------------------Methods
    void Start()
    {
        Control.swipe = Control.SWIPES.NOTHING;
        Control.touch_on = false;
        Control.touch_press = false;
        Control.touch_rel = false;
        Control.touch = new Vector2(-1000,-1000);
        Control.touchABS = new Vector2(-1000,-1000);
        
        // RenderCam is the Camera on this same object; GUICam comes from the inspector and may be
        // null.
        RenderCam = (Camera)gameObject.GetComponent("Camera");
        GUICam = iGUICam;
        DontUseRendercam = iDontUseRendercam;
        gui_layer = LayerMask.NameToLayer("GUI");
    }

    /// <summary>
    /// Casts from the current touch position up to 10000 units; with DontUseRendercam set, only
    /// colliders on the GUI layer can be hit. Returns the hit object and point, or null and
    /// Vector3.zero.
    /// </summary>
    public static GameObject RayCastCam(Camera cam, out Vector3 contact)
    {
        Vector3 v3 = new Vector3(touch.x,touch.y,0);
        
        Ray ray = cam.ScreenPointToRay (v3);
        RaycastHit hit;
        bool collision = false;
        if (DontUseRendercam) collision = Physics.Raycast (ray, out hit, 10000, (1 << gui_layer));
        else collision = Physics.Raycast (ray, out hit, 10000);
        if (collision)
        {
                contact = hit.point;
                return hit.collider.gameObject;
        }

        contact = Vector3.zero;
        return null;
    }

    void mouseUpdate()
    {
        // touch_on is set only while the left button is held; the position is left unchanged
        // otherwise, so on release the last held position remains as the swipe end.
        if (Input.GetMouseButton(0))
        {
            touch_on = true;
            touch.x = Input.mousePosition.x;
            touch.y = Input.mousePosition.y;
            touchABS.x = Input.mousePosition.x;
            touchABS.y = Screen.height - Input.mousePosition.y;
        }
    }
    
    void touchUpdate()
    {
        // Only a single finger counts; with two or more fingers touch_on stays false, which reads
        // as a release.
        if (Input.touchCount == 1)
        {
            touch.x =  Input.GetTouch(0).position.x;
            touch.y =  Input.GetTouch(0).position.y;
            
            if (touch.x >= 0 && touch.x < Screen.width && touch.y>=0 && touch.y < Screen.height)
            {
                touch_on = true;
                touchABS.x = Input.GetTouch(0).position.x;
                touchABS.y = Screen.height - Input.GetTouch(0).position.y;
            }
            else
            {
                // Points outside the screen are moved far away and do not set touch_on.
                touch.x = -100000;
                touch.y = -100000;
            }
        }
    }

    void touchZoom()
    {
    }
    
    void OnLevelWasLoaded(int level)
    {
        Control.touch_on = false;
        Control.touch_rel = false;
        Control.touch_press = false;
        Control.touching = null;
        blockall = 1;
    }
    
    void Update()
    {
        // Flags are cleared before polling, so press and release are each true for one frame only.
        bool touch_was_on = touch_on;
        touch_on = false;
        touch_rel = false;
        touch_press = false;

        back_press = Input.GetKeyDown(KeyCode.Escape);
        
        // While blocked, touching stays null and neither the mouse nor the touch is read.
        if (blockall > 0)
        {
            touching = null;
            blockall -= Time.deltaTime;
            return;
		}
                
        mouseUpdate();
        touchUpdate();

        // Press and release are found by comparing this frame's touch_on with last frame's.
        if (touch_was_on != touch_on)
        {
            if (touch_on) // начало касания
            {
                touch_press = true;
                swipe_str = touch;
                swipe_min = touch;
                swipe_max = touch;
            }
            else // отпускаем
            {
                touch_rel = true;
                // touch still holds the last held position on the release frame, so the end point
                // is where the finger or mouse left.
                swipe_end = touch;
			}
        }
        touching = null;
        

        if (touch_on || touch_rel || touch_press)
        {
            if (GUICam != null)
            {
                touching = RayCastCam(GUICam, out touching_pos);   
            }

            if (touching == null && !DontUseRendercam)
            {
                touching = RayCastCam(RenderCam, out touching_pos);
            }
            
            // A press on an object tagged BlockTouch is cancelled before swipe tracking; because
            // touch_on is cleared, the next frame sees another press, so a touch held on such an
            // object keeps being dropped.
            if (touching != null && touch_press &&
                touching.tag == "BlockTouch")
            {
                touch_on = false;
                touch_press = false;
                return;
            }
            
            if (touch.x > swipe_max.x) swipe_max.x = touch.x;
            if (touch.y > swipe_max.y) swipe_max.y = touch.y;
            if (touch.x < swipe_min.x) swipe_min.x = touch.x;
            if (touch.y < swipe_min.y) swipe_min.y = touch.y;

            if (touch_rel)
            {
                // Distances from the end point to each edge of the stroke's bounding box, as a
                // percent of screen width.
                float imax_x = Mathf.Abs(swipe_max.x-swipe_end.x)/Screen.width*100;
                float imin_x = Mathf.Abs(swipe_min.x-swipe_end.x)/Screen.width*100;
                float imax_y = Mathf.Abs(swipe_max.y-swipe_end.y)/Screen.width*100;
                float imin_y = Mathf.Abs(swipe_min.y-swipe_end.y)/Screen.width*100;

                // Passes when the end lies within 5% of screen width of any box edge.
                if (imax_x < 5 || imin_x < 5 || imax_y < 5 || imin_y < 5)
                {
                    float dx = swipe_max.x - swipe_min.x;
                    float dy = swipe_max.y - swipe_min.y;

                    dx = dx/Screen.width*100;
                    dy = dy/Screen.height*100;
                
                    // Example on a 1000-wide screen: a stroke from x 100 to x 500 with little
                    // vertical drift gives dx 40 and dy under 20, and since it ends to the right
                    // of where it began it is LEFT_2_RIGHT. Screen y grows upward, so a falling y
                    // is UP_2_DOWN.
                    if (dx > 20 && dy < 20)
                    {
                        if (swipe_str.x < swipe_end.x) swipe = SWIPES.LEFT_2_RIGHT;
                        else                           swipe = SWIPES.RIGHT_2_LEFT;
                    }
                    else if (dy > 20 && dx < 20)
                    {
                        if (swipe_str.y > swipe_end.y) swipe = SWIPES.UP_2_DOWN;
                        else                           swipe = SWIPES.DOWN_2_UP;
                    }
                    else swipe = SWIPES.NOTHING;
                }
            }
        }
        else
        {
            // When idle, swipe goes back to NOTHING, so a recognized swipe is visible on the
            // release frame only.
            swipe = SWIPES.NOTHING;
            touching = null;
            touching_pos = Vector3.zero;
        }
    }
}
