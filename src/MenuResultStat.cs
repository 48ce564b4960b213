/*
 * Statistics panel that reads total distance, best distance and total gold from PlayerPrefs each
 * time it is enabled, showing 0 for a missing key.
 */
using UnityEngine;

public class MenuResultStat : MonoBehaviour
{
	public TextMesh txt_stat_distance_all;
	public TextMesh txt_stat_distance_best;
	public TextMesh txt_stat_total_gold;
	public GameObject main_menu;

	void OnEnable()
	{
		TextManager tm = TextManager.Instance;
		txt_stat_distance_all.text = (tm.FormatNum (PlayerPrefs.GetInt ("distance_all", 0), " m"));
		txt_stat_distance_best.text = tm.FormatNum (PlayerPrefs.GetInt ("distance_best", 0), " m");
		txt_stat_total_gold.text = tm.FormatNum (PlayerPrefs.GetInt ("gold_all", 0), null);
	}

    void Back()
    {
		// Back returns to main_menu when one is assigned, otherwise to the result screen.
		if (null != main_menu)
		{
			main_menu.SetActive (true);
		}
		else
		{
			MenuResult.Instance.gameObject.SetActive (true);
		}
        this.gameObject.SetActive(false);
    }
}
