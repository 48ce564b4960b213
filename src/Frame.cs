/*
 * Lays out a scalable frame made of a border, a mask and a tiled background, and runs in the
 * editor as well. Rebuild is called on Awake, Start and OnEnable. It folds this object's own scale
 * into the border and mask scale, resets its own scale to one, sets sorting orders, sizes the
 * background and matches its texture tiling to that size, then has both FrameTexture parts
 * rebuild.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Frame : MonoBehaviour
{
    public FrameTexture frame;
    public FrameTexture frame_mask;
    public float frame_blocksize = 1; //размер блока в юнитах
    public Texture2D tex_bg;
    public Material mat_framebg;
    
    public GameObject bg;
    public Vector2 bg_texscale;
    public Vector2 bg_texoffset;
    public bool bg_flip_h;
    public bool bg_flip_v;

    public int sortid;

    //----

    Material m;

    float bg_scaleoffset = .5f;

    void Awake()
    {
        Rebuild();
    }

    void Start()
    {
        Rebuild();
    }

    void OnEnable()
    {
        Rebuild();
    }

    void Rebuild()
    {
        // Each unit of own scale beyond 1 adds a quarter unit to the frame: own scale 5 with frame
        // scale 1 gives 2. The result is clamped to at least 1.
        Vector3 frame_scale = (transform.localScale - Vector3.one) / 4f + frame.transform.localScale;
        if (frame_scale.x < 1f) frame_scale.x = 1f;
        if (frame_scale.y < 1f) frame_scale.y = 1f;

        bg_scaleoffset = frame_blocksize / 2;

        for (int i = 0; i < frame.transform.childCount; i++)
        {
            // Mask draws at sortid-2, background at sortid-1 and border at sortid, so the border
            // stays on top.
            frame.transform.GetChild(i).GetComponent<Renderer>().sortingOrder = sortid;
        }
        frame.transform.localScale = frame_scale;
        frame.blocksize = frame_blocksize;

        for (int i = 0; i < frame_mask.transform.childCount; i++)
        {
            frame_mask.transform.GetChild(i).GetComponent<Renderer>().sortingOrder = sortid - 2;
        }
        frame_mask.transform.localScale = frame_scale;
        frame_mask.blocksize = frame_blocksize;

        bg.transform.GetComponent<Renderer>().sortingOrder = sortid - 1;
        bg.transform.localScale = frame_scale * frame_blocksize + Vector3.one * bg_scaleoffset;

        transform.localScale = Vector3.one;

        // A copy of mat_framebg is made once, so changes to texture offset and scale stay off the
        // shared material.
        if (m == null) m = new Material(mat_framebg);
        if (m.mainTexture != tex_bg) m.mainTexture = tex_bg;

        Vector2 newdim;
        if (bg_flip_h) newdim.x = -bg.transform.localScale.x * bg_texscale.x;
        else newdim.x = bg.transform.localScale.x * bg_texscale.x;
        if (bg_flip_v) newdim.y = -bg.transform.localScale.y * bg_texscale.y;
        else newdim.y = bg.transform.localScale.y * bg_texscale.y;

        Vector2 offset = bg_texoffset;
        offset.x -= .1f * 1;
        offset.y -= newdim.y+.1f * 1;

        m.mainTextureOffset = offset;
        m.mainTextureScale = newdim;

        bg.transform.GetComponent<Renderer>().sharedMaterial = m;

        frame.Rebuild();
        frame_mask.Rebuild();
    }
}
