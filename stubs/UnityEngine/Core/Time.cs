// Stand-in for the Unity engine: Time, advanced by the frame loop (EngineHost) in simulated time,
// never by the wall clock, so runs are deterministic.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double s_time, s_unscaled;
		static float s_delta, s_unscaledDelta;
		internal static bool inFixedStep;

		public static float realtimeSinceStartup => (float)s_unscaled;
		/// <summary>In FixedUpdate this is fixedDeltaTime, as Unity gives.</summary>
		public static float deltaTime => inFixedStep ? fixedDeltaTime : s_delta;
		public static float unscaledDeltaTime => s_unscaledDelta;
		public static float smoothDeltaTime => s_delta;
		public static float fixedDeltaTime => 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void NewFrame (float frameTime)
		{
			frameCount++;
			s_unscaledDelta = frameTime;
			s_delta = frameTime * timeScale;
			s_time += s_delta;
			s_unscaled += frameTime;
		}

		internal static void Reset ()
		{
			s_time = s_unscaled = 0;
			s_delta = s_unscaledDelta = 0f;
			inFixedStep = false;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
