using UnityEngine;

/// <summary>
/// Billboard among the run's background tiles: each time it comes round again it shows the
/// picture of a random ad-print owner and counts a click for that owner and for the player.
/// </summary>
public class FBRandomPicture : MonoBehaviour
{
	[HideInInspector]
	public Transform cachedTransform;

	Renderer rend;

	void Awake ()
	{
		cachedTransform = transform;
		rend = GetComponent<Renderer> ();
	}

	public void OnRelocate ()
	{
		PlayerDataManager pdm = PlayerDataManager.Instance;
		if (pdm.adsUserList.Count == 0)
			return;

		AdUserData owner = pdm.adsUserList [Random.Range (0, pdm.adsUserList.Count)];
		if (!string.IsNullOrEmpty (owner.pic_url)) {
			ImageCache.Instance.GetImageURL (owner.pic_url, rend.material);
		}
		owner.clicks++;
		pdm.overallClicks++;
	}
}
