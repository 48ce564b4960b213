using UnityEngine;

/// <summary>
/// Collectibles of the game scene; the pet registers itself here.
/// </summary>
public class CollectibleManager : MonoBehaviour
{
	public static CollectibleManager Instance;

	public Pet pet;

	void Awake ()
	{
		Instance = this;
	}
}
