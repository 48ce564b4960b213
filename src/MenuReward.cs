/*
 * Shows a single reward of coins, gems, hearts or a rank, with a particle burst and sound, and
 * applies it when Collect is called. Show remembers the type, the amount and an optional object to
 * hide. Collect credits the amount through ShopManager, restores that object and closes the panel.
 */
using UnityEngine;

public class MenuReward : MonoBehaviour
{
	public enum TYPE
	{
		GOLD,
		GEM,
		HEART,
		RANK
	}
;

	public GameObject coins;
	public GameObject gems;
	public GameObject hearts;
	public GameObject rank;
	public GameObject items;
	public GameObject ads_image;
	public ParticleSystem effect;
	public TextMesh txt;
	public TextMesh txt_s;
	public TextMesh rank_txt;
	public TextMesh rank_txt_s;

	GameObject goback;
	TYPE type;
	int val;

	public void Show (TYPE t, int v)
	{
		Show (t, v, null);
	}

	public void Show (TYPE t, int v, GameObject gb)
	{
		TextManager tgm = TextManager.Instance;
		goback = gb;

		if (goback != null) {
			goback.SetActive (false);
		}

		effect.Clear ();
		effect.Play ();
		effect.gameObject.GetComponent<AudioSource> ().Play ();
	
		val = v;
		type = t;
		coins.SetActive (false);
		gems.SetActive (false);
		hearts.SetActive (false);
		rank.SetActive (false);
		items.SetActive (false);
		// Every group is hidden first, then only the group for the type is shown; RANK uses its
		// own panel and texts instead of items.
		if (type == TYPE.GOLD) {
			items.SetActive (true);
			coins.SetActive (true);
		}
		if (type == TYPE.GEM) {
			items.SetActive (true);
			gems.SetActive (true);
		}
		if (type == TYPE.HEART) {
			items.SetActive (true);
			hearts.SetActive (true);
		}
		if (type == TYPE.RANK) {
			rank.SetActive (true);
			rank_txt.text = tgm.FormatNum (v);
			rank_txt_s.text = tgm.FormatNum (v);
		}
		txt.text = tgm.FormatNum (v);
		txt_s.text = tgm.FormatNum (v);

		if (null != ads_image) {
			ads_image.SetActive (false);
		}
	}

	/// <summary>
	/// Show always hides ads_image, so it is turned on only after Show returns.
	/// </summary>
	public void ShowWithAdsImg (TYPE t, int v)
	{
		Show (t, v, null);
		this.ads_image.SetActive (true);
	}

	public void Collect ()
	{
		switch (type) {
		case TYPE.GOLD:
			ShopManager.ModCoins (val);
			break;

		case TYPE.GEM:
			ShopManager.ModGems (val);
			break;

		case TYPE.HEART:
			ShopManager.ModHearts (val);
			break;

		// A rank reward is only displayed; nothing is credited.
		case TYPE.RANK:
			break;
		}

		if (goback != null) {
			goback.SetActive (true);
		}
		gameObject.SetActive (false);
	}
}
