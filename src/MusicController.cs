/*
 * Plays background music on the object's AudioSource. Each frame, Update reconciles the source
 * with nextAudioClip, the pause flag and the cached music setting in PlayerPrefsM.
 */
using UnityEngine;

public class MusicController : MonoBehaviour 
{
	public static MusicController Instance;
	public AudioClip nextAudioClip;
	

	bool pause;
	bool was_new_set;
	AudioSource audioSrc;
	

	void Start () 
	{
		Instance = this;
		was_new_set = false;

		audioSrc = gameObject.GetComponent<AudioSource>();
		
		if (audioSrc != null) 
		{
			// Loads the stored setting into the shared cache, defaulting to on (1).
			PlayerPrefsM.music = PlayerPrefs.GetInt("music", 1);
			
			audioSrc.clip = nextAudioClip;
			if (PlayerPrefsM.music > 0) {
				audioSrc.volume = 1;
				audioSrc.Play();
			} 
			
		}
	}
	
	public void PauseMusic() {
		pause = true;
	}
	
	public void ContinueMusic() {
		pause = false;
	}
	

	public void PlayMusic(AudioClip musicToPlay) 
	{
		nextAudioClip = musicToPlay;
		gameObject.GetComponent<AudioSource>().clip = musicToPlay;
		pause = false;

	}	
	

	void Update() 
	{
		if (!pause) {
			if (null == audioSrc) 
			{
				audioSrc = gameObject.GetComponent<AudioSource>();
			}
			
			// Swapping the clip sets was_new_set, so the check below calls Play even when the
			// source is already playing.
			if (audioSrc.clip != nextAudioClip) {
				audioSrc.clip = nextAudioClip;
				was_new_set = true;
			}
			// A music setting above 0 keeps the music playing, while exactly 0 stops it.
			if (PlayerPrefsM.music > 0) 
			{
				if (was_new_set || !audioSrc.isPlaying) 
				{
					audioSrc.volume = 1;
					audioSrc.Play ();
					was_new_set = false;
				}
			} 
			
			else if (PlayerPrefsM.music == 0) 
			{
				if (audioSrc.isPlaying) {
					audioSrc.Stop ();
				}
			}
		} else {
			if (audioSrc.isPlaying) {
				audioSrc.Pause();
			}
		}
	}
}
