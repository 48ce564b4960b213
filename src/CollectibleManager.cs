using UnityEngine;

/// <summary>
/// Collectibles of the game scene: the pet's coin effect and the coin groups' bonus; the pet
/// registers itself here.
/// </summary>
public class CollectibleManager : MonoBehaviour
{
	public static CollectibleManager Instance;

	public Pet pet;

	void Awake ()
	{
		Instance = this;
	}

	public void Collected (Collectible c)
	{
		if (c.type <= Collectible.Collectables.BIG_FLY_COIN && pet != null && pet.gameObject.activeInHierarchy) {
			pet.Collect ();
		}
		if (c.group_bonus > 0 && GroupPicked (c.transform.parent)) {
			Player.Instance.AddBonusScore (c.group_bonus);
		}
	}

	bool GroupPicked (Transform group)
	{
		foreach (Collectible c in group.GetComponentsInChildren<Collectible> ()) {
			if (!c.picked) {
				return false;
			}
		}
		return true;
	}
}
