/*
 * Plays sfx on the object's AudioSource, optionally at Start, at a volume of PlayerPrefsM.sound,
 * where 1 is full and 0 is silent. Update reapplies the volume only when that setting differs from
 * the last value seen.
 */
using UnityEngine;

public class SfxController : MonoBehaviour 
{	
	public AudioClip sfx;
	
	public bool autoplay;
	
	private int prevsndvol;
	private float defsnd;
	
	private AudioSource audioSrc;	

	void Start () 
	{
		audioSrc = GetComponent<AudioSource>();
		
		if (audioSrc != null) 
		{
			prevsndvol = PlayerPrefsM.sound;
			
			defsnd = 1.0f;
			
			audioSrc.volume = defsnd * PlayerPrefsM.sound;
			
			PlayerPrefsM.sound = prevsndvol;
			
			audioSrc.clip = sfx;
			
			if (autoplay) {
				audioSrc.Play ();
			}
		}
	}

	void Update () 
	{
		if (prevsndvol != PlayerPrefsM.sound) 
		{
			if (null == audioSrc) 
			{
				audioSrc = GetComponent<AudioSource>();
			}

			// Without an AudioSource, prevsndvol is left as it was, so the change is checked again
			// on the next frame.
			if (null == audioSrc) 
			{
                return;
			}

			prevsndvol = PlayerPrefsM.sound;
			
			audioSrc.volume = defsnd * PlayerPrefsM.sound;
			
			PlayerPrefsM.sound = prevsndvol;
		}
	}
	

}
