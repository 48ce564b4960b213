/*
 * Lays a texture over up to nine child renderers as a 3×3 grid (or three in a row when
 * only_horizontal is set), so the corner cells keep a fixed size while the edges and centre
 * stretch with the object's scale. Rebuild runs from Awake, OnEnable and Start. It builds one
 * material per cell from framemat, each showing one third of the texture, then sizes and places
 * each child in the parent's local space by dividing out the parent's scale. The mats, loc_scl and
 * loc_pos arrays persist between calls. The last two cache each child's layout, so transforms are
 * rewritten only when the layout changes or when refreshmat asks for a full refresh.
 */
using UnityEngine;

/**
* Отображает один спрайт в окне произвольного размера, но без растягивания.
* 
*/
[ExecuteInEditMode]
public class FrameTexture : MonoBehaviour
{
    /// <summary>
    /// Source texture cut into cells; assigning a different one is noticed against ct on the next
    /// Rebuild, which then re-assigns every cell material.
    /// </summary>
    public Texture2D tex;
    /// <summary>
    /// Template material; each cell gets its own copy, so the per-cell UV offset and scale are set
    /// on the copies and not on this material.
    /// </summary>
    public Material framemat;
    /// <summary>
    /// Selects the one-row layout of RebuildHorizontal instead of the 3×3 grid; switching it
    /// changes the expected array length, so the next Rebuild recreates the materials.
    /// </summary>
    public bool only_horizontal;

    /// <summary>
    /// Per-cell materials, indexed in child order; they are serialized, but Awake clears them so
    /// each load starts with fresh copies.
    /// </summary>
    [SerializeField] private Material[] mats;
    /// <summary>
    /// Last local scale and position written to each child, compared before writing so unchanged
    /// children are left alone.
    /// </summary>
    [SerializeField] private Vector3[] loc_scl;
    [SerializeField] private Vector3[] loc_pos;
    private float w; // кол-во блоков по горизонтали
    private float h; // по вертикали
    private bool editor; // в редакторе то название мат-ла дикое
    private Texture2D ct;
    /// <summary>
    /// World size of a corner cell along each axis, whatever the object's scale, for a child mesh
    /// one unit across; corners sit at plus or minus blocksize/2 in local coordinates.
    /// </summary>
    public float blocksize = 1;
    /// <summary>
    /// Forces every child's transform and material to be written on the next pass; set by the
    /// lifecycle callbacks and by a texture change, cleared at the end of each Rebuild.
    /// </summary>
    private bool refreshmat = true;


    /// <summary>
    /// Judges only the first material slot.
    /// </summary>
    public bool isOk()
    {
        if (mats != null && mats.Length > 0 && mats[0] != null)
            return true;
        return false;
    }

    /// <summary>
    /// Dropping mats makes this Rebuild create new materials; Unity then calls OnEnable and Start,
    /// which rebuild again and keep those materials.
    /// </summary>
    void Awake()
    {
        refreshmat = true;
        mats = null;
        Rebuild();
    }

    void Start()
    {
        refreshmat = true;
        Rebuild();
    }

    void OnEnable()
    {
        refreshmat = true;
        Rebuild();
    }

    public void Rebuild()
    {
        // Outside play mode the cell material is assigned as sharedMaterial; in play mode
        // Renderer.material is used, which makes a per-renderer copy.
        editor = !Application.isPlaying;
        if (only_horizontal)
        {
            RebuildHorizontal();
            return;
        }
        // Materials are recreated when missing, when the count is wrong (for example after
        // switching from the one-row layout) or when the first one is gone.
        if (mats == null || mats.Length != 9 || loc_scl.Length != 9 || mats[0] == null)
        {
            mats = new Material[9];
            loc_scl = new Vector3[9];
            loc_pos = new Vector3[9];

            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = new Material(framemat);

                Vector2 offset = Vector2.zero;
                Vector2 scale;
                // Each material shows one third of the texture in both directions; the offset
                // picks the cell, with UV (0,0) at the bottom left.
                const float thrd = 0.33333f;
                scale.x = thrd;
                scale.y = thrd;
                // This index-to-cell mapping must match the child layout below: 0 to 3 are the
                // corners (bottom-left, bottom-right, top-left, top-right), 4 and 5 the bottom and
                // top edges, 6 and 7 the left and right edges, and 8 the centre.
                switch (i)
                {
                    case 0:
                        offset.x = 0;
                        offset.y = 0;
                        break;
                    case 1:
                        offset.x = thrd * 2;
                        offset.y = 0;
                        break;
                    case 2:
                        offset.x = 0;
                        offset.y = thrd * 2;
                        break;
                    case 3:
                        offset.x = thrd * 2;
                        offset.y = thrd * 2;
                        break;
                    case 4:
                        offset.x = thrd;
                        offset.y = 0;
                        break;
                    case 5:
                        offset.x = thrd;
                        offset.y = thrd * 2;
                        break;
                    case 6:
                        offset.x = 0;
                        offset.y = thrd;
                        break;
                    case 7:
                        offset.x = thrd * 2;
                        offset.y = thrd;
                        break;
                    case 8:
                        offset.x = thrd;
                        offset.y = thrd;
                        break;
                    default:
                        break;
                }

                mats[i].mainTextureOffset = offset;
                mats[i].mainTextureScale = scale;
            }
        }
        // ct is not serialized, so after a reload it starts out null and any assigned texture
        // counts as a change.
        if (tex != ct)
        {
            refreshmat = true;
            ct = tex;
        }
        w = transform.localScale.x;
        h = transform.localScale.y;
        // A scale below 1 is raised to 1 and written back to the transform, which keeps w - 1 and
        // h - 1 non-negative for the stretched cells and 1/w finite.
        if (w < 1)
            w = 1;
        if (h < 1)
            h = 1;

        Vector3 ls = transform.localScale;
        ls.x = w;
        ls.y = h;
        transform.localScale = ls;

        // Multiplying a child's scale by this inverse parent scale cancels the parent's stretch.
        Vector3 iw = new Vector3(1.0f / w, 1.0f / h, 1);
        Vector3 fsiz;

        Vector3 fpos = Vector3.zero;

        Vector3 loc_scl_;
        Vector3 loc_pos_;

        // Child i takes material i and the placement from case i.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform ch = transform.GetChild(i);
            switch (i)
            {
                // Example for a corner with blocksize 1 and parent scale x 3: scale x is 1/3 and
                // local x is -0.5, giving world width 1 centred at -1.5, so the span is -2 to -1.
                case 0:
                    fpos.x = -blocksize / 2.0f;
                    fpos.y = -blocksize / 2.0f;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 1:
                    fpos.x = blocksize / 2.0f;
                    fpos.y = -blocksize / 2.0f;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 2:
                    fpos.x = -blocksize / 2.0f;
                    fpos.y = blocksize / 2.0f;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 3:
                    fpos.x = blocksize / 2.0f;
                    fpos.y = blocksize / 2.0f;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                // Edges stretch along their side: with w 3 the bottom edge gets scale x (1/3)·2, a
                // world width of 2 centred on 0, which fills the gap between the corners at -2 to
                // -1 and 1 to 2.
                case 4:
                    fsiz = iw * blocksize;
                    fsiz.x *= w - 1;
                    fpos.x = 0;
                    fpos.y = -blocksize / 2.0f;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 5:
                    fsiz = iw * blocksize;
                    fsiz.x *= w - 1;
                    fpos.x = 0;
                    fpos.y = blocksize / 2.0f;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 6:
                    fsiz = iw * blocksize;
                    fsiz.y *= h - 1;
                    fpos.x = -blocksize / 2.0f;
                    fpos.y = 0;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 7:
                    fsiz = iw * blocksize;
                    fsiz.y *= h - 1;
                    fpos.x = blocksize / 2.0f;
                    fpos.y = 0;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                // At scale 1 the edges and centre collapse to zero width or height and only the
                // corners show.
                case 8:
                    fsiz = iw * blocksize;
                    fsiz.x *= w - 1;
                    fsiz.y *= h - 1;
                    fpos.x = 0;
                    fpos.y = 0;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                // Children past the ninth are hidden by zero scale and get no material.
                default:
                    loc_pos_ = Vector3.zero;
                    loc_scl_ = Vector3.zero;

                    ch.localScale = Vector3.zero;
                    continue;
            }

            // The check compares exact floats against the cache; any difference, or a pending
            // refresh, rewrites both scale and position.
            if (loc_scl_.x != loc_scl[i].x || loc_scl_.y != loc_scl[i].y || loc_scl_.z != loc_scl[i].z ||
               loc_pos_.x != loc_pos[i].x || loc_pos_.y != loc_pos[i].y || loc_pos_.z != loc_pos[i].z || refreshmat)
            {
                loc_scl[i] = loc_scl_;
                ch.localScale = loc_scl_;
                loc_pos[i] = loc_pos_;
                ch.localPosition = loc_pos_;
            }

            // Texture and material are assigned only when a refresh is pending, not on every
            // layout change.
            if (refreshmat)
            {
                mats[i].mainTexture = tex;
                if (editor)
                    ch.GetComponent<Renderer>().sharedMaterial = mats[i];
                else
                    ch.GetComponent<Renderer>().material = mats[i];
            }
        }
        // Cleared only after the loop, so the refresh reaches every child in this pass.
        refreshmat = false;
    }

    /// <summary>
    /// One-row variant: three cells at full texture height, stretched only horizontally; children
    /// keep world height blocksize whatever h is.
    /// </summary>
    public void RebuildHorizontal()
    {
        // Three materials are expected here, so a nine-material set from the grid layout fails the
        // length test and is replaced.
        if (mats == null || mats.Length != 3 || loc_scl.Length != 3 || mats[0] == null)
        {
            mats = new Material[3];
            loc_scl = new Vector3[3];
            loc_pos = new Vector3[3];

            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = new Material(framemat);

                Vector2 offset = Vector2.zero;
                Vector2 scale;
                const float thrd = 0.33333f;
                scale.x = thrd;
                scale.y = 1;
                // Cells are columns: 0 left, 1 right, 2 middle, matching children 0 and 1 as caps
                // at plus or minus blocksize/2 and child 2 as the stretched middle.
                switch (i)
                {
                    case 0:
                        offset.x = 0;
                        offset.y = 0;
                        break;
                    case 1:
                        offset.x = thrd * 2;
                        offset.y = 0;
                        break;
                    case 2:
                        offset.x = 0.3333f;
                        offset.y = 0;
                        break;
                    default:
                        break;
                }

                mats[i].mainTextureOffset = offset;
                mats[i].mainTextureScale = scale;
            }
        }
        if (tex != ct)
        {
            refreshmat = true;
            ct = tex;
        }
        w = transform.localScale.x;
        h = transform.localScale.y;
        if (w < 1)
            w = 1;
        if (h < 1)
            h = 1;

        Vector3 ls = transform.localScale;
        ls.x = w;
        ls.y = h;
        transform.localScale = ls;

        Vector3 iw = new Vector3(1.0f / w, 1.0f / h, 1);
        Vector3 fsiz;

        Vector3 fpos = Vector3.zero;

        Vector3 loc_scl_;
        Vector3 loc_pos_;

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform ch = transform.GetChild(i);
            switch (i)
            {
                case 0:
                    fpos.x = -blocksize / 2.0f;
                    fpos.y = 0;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                case 1:
                    fpos.x = blocksize / 2.0f;
                    fpos.y = 0;
                    fsiz = iw * blocksize;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                // Middle width in world units is (w - 1)·blocksize, for example 2 at w 3 and zero
                // at w 1.
                case 2:
                    fsiz = iw * blocksize;
                    fsiz.x *= w - 1;
                    fpos.x = 0;
                    fpos.y = 0;

                    loc_pos_ = fpos;
                    loc_scl_ = fsiz;
                    break;
                default:
                    loc_pos_ = Vector3.zero;
                    loc_scl_ = Vector3.zero;

                    ch.localScale = Vector3.zero;
                    continue;
            }

            if (loc_scl_.x != loc_scl[i].x || loc_scl_.y != loc_scl[i].y || loc_scl_.z != loc_scl[i].z ||
               loc_pos_.x != loc_pos[i].x || loc_pos_.y != loc_pos[i].y || loc_pos_.z != loc_pos[i].z || refreshmat)
            {
                loc_scl[i] = loc_scl_;
                ch.localScale = loc_scl_;
                loc_pos[i] = loc_pos_;
                ch.localPosition = loc_pos_;
            }

            if (refreshmat)
            {
                mats[i].mainTexture = tex;
                if (editor)
                    ch.GetComponent<Renderer>().sharedMaterial = mats[i];
                else
                    ch.GetComponent<Renderer>().material = mats[i];
            }
        }
        refreshmat = false;
    }
}
