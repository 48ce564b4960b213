/*
 * Turns a sprite object into a button that is hit-tested each frame by a raycast from cam onto the
 * GUI layer. Update merges mouse, touches and an optional keyboard key into one pressed state. On
 * the press edge it plays a sound, latches touch_press and sends targetFunction to targetObject;
 * on the release edge it plays the release sound. While the button is held, the push sprite is
 * shown, or without one the object shrinks to 90% of its starting scale.
 */
using UnityEngine;

public class GameButton  : MonoBehaviour
{

    public AudioClip sfx_push;
    public AudioClip sfx_release;
    public Camera cam;

    // кнопка побустовому обрабатывается
    public bool buffered = true;

    // Если выключна, то не обрабатывается
    public bool disabled = false;

    // две картинки, для нажатой и отжатой кноки двух состояний
    public Sprite normal;
    public Sprite push;

    //  Связанная с кнопкой горяяая клавиша на клавиатуре
    //  Если взводится, поведение объекта никаким образом не отличается, но он запускается щелчком мыши тоже.
    public string PC_key;
    //	в каких координатах объекта произошло нажатие
    [HideInInspector]
    public Vector3 contact;

    private Vector2 touch;
    private int gui_layer;
    private bool touch_on;
    private bool touch_press;
    private bool touch_rel;
    private SpriteRenderer spr;

    // если указан, то каждый раз запускает метод у этого объекта
    public GameObject targetObject;

    public string targetFunction = string.Empty;
    public string targetParameter = string.Empty;

    private Transform cachedTransform;
    private Vector3 originalScale;

    /// <summary>
    /// Uses the screen point last stored in touch; only the GUI layer is tested, and the nearest
    /// hit must be this object, so a button behind another GUI collider does not react.
    /// </summary>
    public bool RayCastCam()
    {
        Vector3 screen_point = new Vector3(touch.x, touch.y, 0);
        Ray ray = cam.ScreenPointToRay(screen_point);
        RaycastHit hit;

        bool collision = Physics.Raycast(ray, out hit, 10000, 1 << gui_layer);
        if (collision && hit.collider.gameObject == this.gameObject)
        {
            contact = hit.point;
            return true;
        }
        contact = Vector3.zero;
        return false;
    }

    public void Reset()
    {
        touch_on = touch_press = touch_rel = false;
    }

    private void PlaySound(AudioClip clip)
    {
        // Sound goes through an AudioSource on the parent at volume PlayerPrefsM.sound; the button
        // needs a parent, and nothing plays without an AudioSource there or without a clip.
        if (this.transform.parent.GetComponent<AudioSource>() != null && clip != null)
            this.transform.parent.GetComponent<AudioSource>().PlayOneShot(clip, (float)PlayerPrefsM.sound);
    }

    void Start()
    {
        cachedTransform = transform;
        originalScale = cachedTransform.localScale;
        gui_layer = LayerMask.NameToLayer("GUI");

        spr = GetComponent<SpriteRenderer>();
        if (spr.sprite != normal)
        {
            spr.sprite = normal;
        }

        touch_on = touch_press = touch_rel;
    }

    /// <summary>
    /// Consumes the latched press: it returns true once per press, then false until the next press
    /// edge in Update.
    /// </summary>
    public bool isTouchPress()
    {
        if (touch_press)
        {
            touch_press = false;
            return true;
        }
        return false;
    }

    public bool isTouchOn()
    {
        return touch_on;
    }

    private bool mouseUpdate()
    {
        if (Input.GetMouseButton(0) == true)
        {
            touch.x = Input.mousePosition.x;
            touch.y = Input.mousePosition.y;
            if (RayCastCam() == true)
            {
                return true;
            }
        }
        return false;
    }

    private bool touchUpdate()
    {
        // Every touch is tried and the first one that hits counts, so a second finger elsewhere
        // does not cancel the press.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            touch.x = Input.GetTouch(i).position.x;
            touch.y = Input.GetTouch(i).position.y;
            if (RayCastCam() == true)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        if (disabled)
            return;

        // |= on bool does not short-circuit, so touches are checked even when the mouse already
        // hits; contact ends up holding the result of the last raycast run.
        bool curr_touch_on = mouseUpdate();
        curr_touch_on |= touchUpdate();

        // Input.GetKey takes a key name; holding the key acts like holding the button.
        if (PC_key != null && PC_key != string.Empty)
            curr_touch_on |= Input.GetKey(PC_key);

        // touch_rel stays true only for the frame in which the release is seen.
        touch_rel = false;
        if (curr_touch_on)
        {
            // Press edge: this fires once per press, not on every held frame.
            if (touch_on == false)
            {
                PlaySound(sfx_push);
                touch_press = true;
                if(targetObject)
                {
                    targetObject.SendMessage(targetFunction, targetParameter);
                }
            }
            touch_on = curr_touch_on;
        }

        else
        {
            if (touch_on)
            {
                PlaySound(sfx_release);
                touch_rel = true;
            }
            touch_on = false;
        }

        if (touch_on)
        {
            if (push != null)
            {
                if (spr.sprite != push)
                {
                    spr.sprite = push;
                }
            }
            else
            {
                // Without a push sprite, pressing shows as scaling to 90% of the scale saved in
                // Start.
                cachedTransform.localScale = originalScale * 0.9f;
            }
        }

        else
        {
            if (spr.sprite != normal)
                spr.sprite = normal;
            if (push == null)
            {
                cachedTransform.localScale = originalScale;
            }
        }

    }
}
