/*
 * Puts every Renderer on this object and all its descendants on the named sorting layer,
 * optionally with a fixed order. In play mode this happens once at Start, while in the editor it
 * repeats every frame so edits show at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceSortLayer : MonoBehaviour
{
    public int layerorder = 0;
    public string sortLayer = "Default";
    public bool changeOrder = true;

    // Use this for initialization
    void Start()
    {
        SetSortLayer(transform);
    }

    // Update is called once per frame
    void Update()
    {
        if (!Application.isPlaying)
        {
            SetSortLayer(transform);
        }
    }

    void SetSortLayer(Transform root)
    {
        if (root.GetComponent<Renderer>() != null)
        {
            int order = root.GetComponent<Renderer>().sortingOrder;
            root.GetComponent<Renderer>().sortingLayerName = sortLayer;

            if (changeOrder)
            {
                root.GetComponent<Renderer>().sortingOrder = layerorder;
            }
            else
            {
                // Writes back the order read before the layer change, so only the layer is
                // altered.
                root.GetComponent<Renderer>().sortingOrder = order;
            }
        }

        for (int i = 0; i < root.childCount; i++)
        {
            SetSortLayer(root.GetChild(i));
        }
    }

}
