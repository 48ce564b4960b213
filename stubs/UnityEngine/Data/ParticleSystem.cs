// Stand-in for the Unity engine's ParticleSystem: keeps playing and emission flags; no particles are simulated.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing;
		public bool enableEmission = true;

		public bool isPlaying { get { return playing; } }

		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		// There are no live particles to remove.
		public void Clear () { }
	}
}
