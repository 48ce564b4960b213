using UnityEngine;

/// <summary>
/// Main-menu status bar: keeps showing the hearts, coins and gems balances.
/// </summary>
public class MenuStatus : MonoBehaviour
{
	public TextMesh hearts;
	public TextMesh coins;
	public TextMesh gems;
	public Animation heart_anim;

	void Update ()
	{
		Show (hearts, PlayerPrefsM.hearts);
		Show (coins, PlayerPrefsM.coins);
		Show (gems, PlayerPrefsM.gems);
	}

	void Show (TextMesh txt, int num)
	{
		if (txt == null)
			return;
		string s = TextManager.Instance != null ? TextManager.Instance.FormatNum (num) : num.ToString ();
		if (txt.text != s)
			txt.text = s;
	}

	// The heart spent on starting a run.
	public void PlayHearthAnim ()
	{
		if (heart_anim != null)
			heart_anim.Play ();
	}
}
