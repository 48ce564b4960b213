// Stand-in for the Unity engine: Application (scene loading through EngineHost, OpenURL printed,
// user authorisation, language, platform) and Screen. The stand-in-only members let the host set
// what a device would report.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>Settable by the host (stand-in only).</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Stand-in only: false makes the camera authorisation refused.</summary>
		public static bool cameraAuthorized = true;
		/// <summary>Stand-in only: the last URL given to OpenURL.</summary>
		public static string lastOpenedURL;

		static string dataPath;
		/// <summary>A folder under the temp folder (settable by the host).</summary>
		public static string persistentDataPath {
			get {
				dataPath ??= Path.Combine (Path.GetTempPath (), "unity-standin", "persistent");
				Directory.CreateDirectory (dataPath);
				return dataPath;
			}
			set => dataPath = value;
		}

		public static void LoadLevel (int index) => EngineHost.LoadScene (index);
		public static void LoadLevel (string name) => EngineHost.LoadScene (name);
		public static AsyncOperation LoadLevelAsync (int index) => EngineHost.LoadScene (index);
		public static AsyncOperation LoadLevelAsync (string levelName) => EngineHost.LoadScene (levelName);

		public static void OpenURL (string url)
		{
			lastOpenedURL = url;
			Console.WriteLine ("OpenURL: " + url);
		}

		public static AsyncOperation RequestUserAuthorization (UserAuthorization mode) => AsyncOperation.Done ();

		public static bool HasUserAuthorization (UserAuthorization mode) => mode != UserAuthorization.WebCam || cameraAuthorized;

		public static void Quit () => Console.WriteLine ("Application.Quit");

		internal static void Reset ()
		{
			loadedLevel = -1;
			loadedLevelName = "";
			targetFrameRate = -1;
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			cameraAuthorized = true;
			lastOpenedURL = null;
		}
	}

	public sealed class Screen
	{
		/// <summary>1920x1080 unless the host sets them.</summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		internal static void Reset ()
		{
			width = 1920;
			height = 1080;
			dpi = 320f;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = false;
			autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}
}
