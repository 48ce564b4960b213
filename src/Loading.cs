using UnityEngine;
using System.Collections;

/// <summary>
/// Moves from one scene to the next. In the boot scene (boot set) it goes on to the menu once the
/// managers are awake; in the loading scene it shows the stored tip and loads the district named
/// in next_level_str.
/// </summary>
public class Loading : MonoBehaviour
{
	public bool boot;
	public TextMesh txt_tip;

	IEnumerator Start ()
	{
		yield return null;
		if (boot) {
			Application.LoadLevel (1);
			yield break;
		}
		txt_tip.text = PlayerPrefs.GetString ("tip_localized") + " " + PlayerPrefs.GetString ("loadingtip");
		yield return new WaitForSeconds (0.5f);
		Application.LoadLevel (PlayerPrefs.GetString ("next_level_str", "game_garfield_district_1"));
	}
}
