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
		hearts.text = TextManager.Instance.FormatNum (PlayerPrefsM.hearts);
		coins.text = TextManager.Instance.FormatNum (PlayerPrefsM.coins);
		gems.text = TextManager.Instance.FormatNum (PlayerPrefsM.gems);
	}

	// The heart spent on starting a run.
	public void PlayHearthAnim ()
	{
		heart_anim.Play ();
	}
}
