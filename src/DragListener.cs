/*
 * Lets a UI element be dragged with the pointer, resized and turned, and forwards pointer down,
 * enter, up and exit events to inspector-assigned UnityEvents. ReadDefaults runs in Start and
 * stores the RectTransform and its starting size. ZoomIn and ZoomOut scale that stored size, so
 * calling ReadDefaults again makes the current size the new baseline.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragListener : MonoBehaviour,IDragHandler, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler
{
    RectTransform currentImage;
    float scale = 1;
    float rotDegree = 0;
    Vector2 originalSize;
    Vector2 lastPosition;

    public UnityEngine.Events.UnityEvent pointerDown;
    public UnityEngine.Events.UnityEvent pointerEnter;
    public UnityEngine.Events.UnityEvent pointerUp;
    public UnityEngine.Events.UnityEvent pointerExit;

    void Start()
    {
        ReadDefaults();
    }

    public void ReadDefaults()
    {
        currentImage = GetComponent<RectTransform>();
        originalSize = currentImage.sizeDelta;
        scale = 1;
        rotDegree = 0;
    }

    public void OnDrag(PointerEventData data)
    {

        // Puts the element's pivot at the pointer's screen position on every drag event.
        transform.position = data.position ;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDown.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerEnter.Invoke();

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerUp.Invoke();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        pointerExit.Invoke();
    }

    public void ZoomIn()
    {
        if (scale < 5.1f)
        {
            scale += .1f;
        }
            // Size is recomputed from originalSize each time; for example, scale 1.2 turns 100x50
            // into 120x60.
            currentImage.sizeDelta = originalSize * scale;
    }
    public void ZoomOut()
    {
        if (scale > .1f)
        {
            scale -= .1f;
        }
        currentImage.sizeDelta = originalSize * scale;
    }
    public void RotateLeft()
    {
        if (rotDegree < 180f)
        {
            rotDegree = 3;
        }
        // rotDegree is set to 3 before this, so each call turns the element 3 degrees about the z
        // axis.
        transform.Rotate(Vector3.forward * rotDegree);             

    }
    public void RotateRight()
    {

        if (rotDegree > -179)
        {
            rotDegree = -3;
        }
        transform.Rotate(Vector3.forward * rotDegree);
    }
}
