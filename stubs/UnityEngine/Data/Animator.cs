// Stand-in for the Unity engine's Animator (Mecanim): nothing is animated.
namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		public AnimatorUpdateMode updateMode;

		public void Play (string stateName) { }
		public void CrossFade (string stateName, float transitionDuration) { }
	}
}
