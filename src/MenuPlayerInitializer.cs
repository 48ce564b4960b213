/*
 * Shows the selected character in the menu. Each time the object is enabled, it destroys the
 * previous model. After a 0.1 second wait, it instantiates under this transform the prefab whose
 * name contains the "character" preference, using the set local position and scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuPlayerInitializer : MonoBehaviour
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
		StartCoroutine (AwakeCoroutine ());
	}

	IEnumerator AwakeCoroutine()
	{
		yield return new WaitForSeconds (0.1f);
		for( int i=0; i<prefab_players.Length; i++ )
		{
			if( prefab_players[i].name.Contains( PlayerPrefs.GetString("character") ) )
			{
				createCharacter(i);
				break;
			}
		}
		// If no name matches, the first prefab is used, so prefab_players needs at least one
		// entry.
		if (currentGo == null)
		{
			createCharacter (0);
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
	}
}
