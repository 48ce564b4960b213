/*
 * Builds the selected character model as soon as the object is enabled and removes it when the
 * object is disabled. With no name match the first prefab is used. The model's Animator runs on
 * unscaled time, so it keeps moving while timeScale is 0. Its brake animation is turned off.
 */
using UnityEngine;

public class MenuRankPlayerInitializer : MonoBehaviour
{
    public GameObject[] prefab_players;
	public Vector3 localPosition;
	public Vector3 localSize;
	GameObject currentGo;

	void OnEnable()
	{
		if (currentGo != null)
		{
			Destroy (currentGo);
		}
		for( int i=0; i<prefab_players.Length; i++ )
		{
			if( prefab_players[i].name.Contains( PlayerPrefs.GetString("character") ) )
			{
				createCharacter(i);
				break;
			}
		}
		if (currentGo == null)
		{
			createCharacter (0);
		}
	}

	void OnDisable()
	{
		if (currentGo != null)
		{
			Destroy (currentGo);
		}
	}

	void createCharacter(int i)
	{
		currentGo = Instantiate(prefab_players[i], Vector3.zero, Quaternion.identity) as GameObject;
		//remove Clone from name
		currentGo.name = currentGo.name.Replace( "(Clone)", string.Empty);
		currentGo.transform.parent = transform;
		currentGo.transform.localPosition = localPosition;
		currentGo.transform.localScale = localSize;
		// Requires the prefab to carry both an Animator and a RandomAnimPlayer.
		currentGo.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
		currentGo.GetComponent<RandomAnimPlayer>().playBrakeAnim = false;
	}
}
