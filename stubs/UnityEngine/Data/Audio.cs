// Stand-in for the Unity engine's audio: AudioClip and AudioSource keep what is set; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		bool playing;

		// Stand-in only: the last clip given to PlayOneShot, and how many one-shots were played.
		public AudioClip lastOneShot;
		public int oneShotCount;

		public bool isPlaying { get { return playing; } }

		public void Play () { playing = clip != null; }
		public void Stop () { playing = false; }
		public void Pause () { playing = false; }

		public void PlayOneShot (AudioClip clip) { PlayOneShot (clip, 1f); }

		public void PlayOneShot (AudioClip clip, float volumeScale)
		{
			lastOneShot = clip;
			oneShotCount++;
		}
	}
}
