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
		public bool playOnAwake = true;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play () { playing = clip != null; }
		public void Stop () { playing = false; }
		public void Pause () { playing = false; }

		public void PlayOneShot (AudioClip clip) { }
		public void PlayOneShot (AudioClip clip, float volumeScale) { }
	}
}
