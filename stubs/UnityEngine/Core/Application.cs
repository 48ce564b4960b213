// Stand-in for the Unity engine: Application (scene loading through EngineHost, OpenURL printed,
// user authorisation, language) and Screen. The stand-in-only members let the host set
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
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// Always English, whatever the machine is set to, where Unity reports the device's
		/// language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Stand-in only: false makes the camera authorisation refused.</summary>
		public static bool cameraAuthorized = true;
		/// <summary>Stand-in only: the last URL given to OpenURL.</summary>
		public static string lastOpenedURL;

		public static string persistentDataPath {
			get {
				string path = Path.Combine (Path.GetTempPath (), "unity-standin", "persistent");
				Directory.CreateDirectory (path);
				return path;
			}
		}

		public static void LoadLevel (int index) => EngineHost.LoadScene (index);
		public static void LoadLevel (string name) => EngineHost.LoadScene (name);
		public static AsyncOperation LoadLevelAsync (string levelName) => EngineHost.LoadScene (levelName);

		public static void OpenURL (string url)
		{
			// No browser or app opens, unlike Unity; the URL is only recorded and printed.
			lastOpenedURL = url;
			Console.WriteLine ("OpenURL: " + url);
		}

		/// <summary>
		/// Completes at once without asking. The answer then comes from HasUserAuthorization, where
		/// only the webcam can be refused, through cameraAuthorized.
		/// </summary>
		public static AsyncOperation RequestUserAuthorization (UserAuthorization mode) => AsyncOperation.Done ();

		public static bool HasUserAuthorization (UserAuthorization mode) => mode != UserAuthorization.WebCam || cameraAuthorized;

		internal static void Reset ()
		{
			loadedLevel = -1;
			loadedLevelName = "";
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			cameraAuthorized = true;
			lastOpenedURL = null;
		}
	}

	public sealed class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		internal static void Reset ()
		{
			width = 1920;
			height = 1080;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToPortrait = false;
		}
	}
}
