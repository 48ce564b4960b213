// Stand-in for the Unity engine: UnityEngine.SceneManagement (the scene loaded).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public class SceneManager
	{
		public static Scene GetActiveScene () => new Scene { buildIndex = Application.loadedLevel };
	}
}
