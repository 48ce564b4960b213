/*
 * Plays the attached sound on enable when sound is on, and stops it on disable.
 */
using UnityEngine;

public class MenuMegaPrize : MonoBehaviour {
	
	void OnEnable(){
		if(PlayerPrefsM.sound == 1)
			gameObject.GetComponent<AudioSource>().Play();	
	}
	
	void OnDisable(){
		gameObject.GetComponent<AudioSource>().Stop();
	}
}
