// Stand-in for the Unity engine: UnityEngine.SceneManagement (the one scene loaded, through EngineHost).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public class SceneManager
	{
		public static Scene GetActiveScene () => new Scene { buildIndex = Application.loadedLevel, name = Application.loadedLevelName };
		public static void LoadScene (int sceneBuildIndex) => EngineHost.LoadScene (sceneBuildIndex);
		public static void LoadScene (string sceneName) => EngineHost.LoadScene (sceneName);
	}
}
