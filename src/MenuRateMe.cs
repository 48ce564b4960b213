using UnityEngine;

/// <summary>
/// Rating prompt. Star buttons call SetStars, Rate either opens the rating link or composes a
/// feedback mail depending on the stars chosen, and Back destroys the prompt.
/// </summary>
public class MenuRateMe : MonoBehaviour
{
	public GameObject[] stars;
	public GameObject main;
	/// <summary>
	/// Preselected count, so four stars are lit on start.
	/// </summary>
	private int selected_stars = 4;

	// Use this for initialization
	void Start ()
	{
		TextManager.Instance.Localize (transform);
		ActivateStars (selected_stars);
	}

	void Back()
	{
		main.SetActive (true);
		Destroy (gameObject);
	}

	void Rate()
	{
		// At or above Constants.MIN_RATE_ME_STARS, Constants.RATE_APP_URL opens; below it, a
		// feedback mail to Constants.EMAIL_LOW_RATE_ME is composed.
		if (selected_stars >= Constants.MIN_RATE_ME_STARS) 
		{
			Application.OpenURL (Constants.RATE_APP_URL);
		} 
		else 
		{
			AndroidSocialGate.SendMail ("Feedback", "", "Valvavan Rating", Constants.EMAIL_LOW_RATE_ME, null);
		}
		// "rated" is saved whichever path was taken.
		PlayerPrefs.SetInt ("rated", 1);
		PlayerPrefs.Save ();
	}

	void SetStars(string num_stars)
	{
		// num_stars arrives as text and must parse as an integer; every star with an index below
		// it is lit.
		ActivateStars (int.Parse(num_stars));
	}

	void ActivateStars(int stars_cnt)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			if (i < stars_cnt) {
				stars [i].SetActive (true);
			} else {
				stars [i].SetActive (false);
			}
		}
		selected_stars = stars_cnt;
	}
}
