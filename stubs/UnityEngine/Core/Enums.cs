// Stand-in for the Unity engine: the enums and constant holders the scripts name.
namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

	public enum DeviceOrientation { LandscapeLeft }

	public enum UserAuthorization { WebCam = 1 }

	public enum CameraClearFlags { Color = 2, SolidColor = 2 }

	public enum AnimatorUpdateMode { UnscaledTime }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum SystemLanguage { Belarusian, English, French, German, Italian, Portuguese, Russian, Spanish, Ukrainian }

	// Unity's values, for the keys the scripts read.
	public enum KeyCode { Escape = 27, Space = 32, S = 115, W = 119, UpArrow = 273, RightControl = 305, LeftControl = 306, AltGr = 313 }
}
