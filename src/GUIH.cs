/*
 * Static layout helpers for immediate-mode GUI drawn in a reference space 1920 units wide.
 * getScale gives pixels per reference unit; getRectR and CreateZoomMatrix convert from that space,
 * and ARect aligns rectangles against the screen size expressed in it. DrawCenterBg stores the
 * drawn rectangle in the shared static frame, and FindTransform searches a hierarchy by name.
 */
using UnityEngine;

[AddComponentMenu("Common/GUIH")]
public class GUIH : MonoBehaviour
{
    public static Rect frame;
    /// <summary>
    /// Left and top are zero and add no bit; the other flags are distinct bits combined with |.
    /// </summary>
    public static int ALIGN_LEFT;
    public static int ALIGN_TOP;
    public static int ALIGN_RIGHT = 1;
    public static int ALIGN_BOTTOM = 2;
    public static int ALIGN_CENTER_V = 4;
    public static int ALIGN_CENTER_H = 8;
    public static int ALIGN_CENTER = ALIGN_CENTER_H | ALIGN_CENTER_V;

    void Start()
    {
        frame = new Rect(0f, 0f, 0f, 0f);
    }


    /// <summary>
    /// For example, a 1280-pixel-wide screen gives 0.6667; heights use the same factor.
    /// </summary>
    public static float getScale() { return ((float)Screen.width / 1920.0f); }

    public static Rect getRect(float x, float y, float w, float h)
    {
        return new Rect(x, y, w, h);
    }

    public static Rect getRectR(float x, float y, float w, float h)
    {
        float scale = getScale();
        return new Rect(x * scale, y * scale, w * scale, h * scale);
    }

    /*
     *  Выравневаемый прямоугольник
     *  Действует в текущих декартовых координат.
     *  текущий масштаб устанавливается GUIH.CreateZoomMatrix()
     */
    public static Rect ARect(float x, float y, float w, float h, int align)
    {
        // Screen size in reference units, for example 1280×720 pixels at scale 0.6667 gives
        // 1920×1080.
        float screen_w = Screen.width / GUIH.getScale();
        float screen_h = Screen.height / GUIH.getScale();

        if ((align & GUIH.ALIGN_RIGHT) > 0) 
        {
            // x and y become margins from the right or bottom edge: a 200-wide rect with x 10 on a
            // 1920-unit screen starts at 1710.
            x = screen_w - w - x;
        }

        if ((align & GUIH.ALIGN_BOTTOM) > 0) 
        {
            y = screen_h - h - y;
        }

        if ((align & GUIH.ALIGN_CENTER_H) > 0) 
        {
            // When centring, x and y are offsets from the screen centre.
            x = (Screen.width / GUIH.getScale()) / 2 - w / 2 + x;
        }

        if ((align & GUIH.ALIGN_CENTER_V) > 0) 
        {
            y = (Screen.height/ GUIH.getScale()) / 2 - h / 2 + y;
        }

        return new Rect(x, y, w, h);
    }

    public static void CreateZoomMatrix(float zoom)
    {
        float center_x = (float)Screen.width / 2f;
        float center_y = (float)Screen.height / 2f;
        // Scaling by getScale()·zoom and translating by (1 - zoom) times the screen centre keeps
        // the centre fixed, so zoom grows or shrinks the GUI about the centre.
        GUI.matrix = Matrix4x4.TRS(new Vector3((1 - zoom) * center_x, (1 - zoom) * center_y, 0),
            Quaternion.identity, new Vector3(GUIH.getScale() * zoom, GUIH.getScale() * zoom, 1f));
    }

    /*
    *   Центр фрейма в абсолютных координатах  
    *   277 160 
    *   1643 920
    */
    public static void DrawCenterBg(Texture2D tex)
    {
        // The texture size is halved in integer arithmetic; frame is updated before drawing and
        // keeps the last drawn rectangle.
        frame.xMin = 960 - (tex.width / 2);
        frame.xMax = 960 + (tex.width / 2);
        frame.yMin = 540 - (tex.height / 2);
        frame.yMax = 540 + (tex.height / 2);
        GUI.DrawTexture(GUIH.getRect(frame.xMin, frame.yMin, tex.width, tex.height), tex);
    }

    public static Transform FindTransform(Transform parent, string name)
    {
        if (parent.name == name)
        {
            return parent;
        }

        // GetComponentsInChildren includes the parent and skips inactive objects, so an inactive
        // match is not found and null is returned.
        Transform[] searchTransforms = parent.GetComponentsInChildren<Transform>();
        foreach (Transform searchTransform in searchTransforms)
        {
            if (searchTransform.name == name)
            {
                return searchTransform;
            }
        }

        return null;
    }
}
