/*
 * Holds inspector references for one photo entry: its image, button and bought marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class MorePhotoItem : MonoBehaviour
{
    public Image morePhotoImage;
    public Button morePhotoButton;
    public GameObject isBoughtPicture;

}
