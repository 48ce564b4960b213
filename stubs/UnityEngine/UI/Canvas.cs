// Stand-in for the Unity engine's Canvas: there is no UI layout to rebuild.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases () { }
	}
}
