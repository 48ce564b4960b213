using UnityEngine;

/// <summary>
/// The 'starring you' share card: the player's picture holders and name labels, filled in by MenuShopADs.
/// </summary>
public class StarringYouAdFbShare : MonoBehaviour
{
	public GameObject[] users_pics;
	public TextMesh[] fb_names;
}
