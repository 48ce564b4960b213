// Stand-in for the Unity engine: EngineHost is the stand-in's host API, playing the Unity player's
// part: the scene registry and loading, the frame loop (input, FixedUpdate with the 2D physics,
// Start, Update, coroutines, LateUpdate, end of frame, destroys, pending load) and a world reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Seconds of one frame (unscaled): one FixedUpdate per frame.
		const float frameTime = 0.02f;

		static Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)> ();
		static (int index, AsyncOperation op)? pendingLoad;
		static bool inFrame;
		static double fixedAccum;

		public static void RegisterScene (int buildIndex, string name, Action build) => scenes [buildIndex] = (name, build);

		public static AsyncOperation LoadScene (string name)
		{
			foreach (var s in scenes)
				if (s.Value.name == name)
					return LoadScene (s.Key);
			Debug.LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			return null;
		}

		/// <summary>Loads at once outside a frame; a load asked for during a frame happens at its end.
		/// The operation is done once the scene is loaded.</summary>
		public static AsyncOperation LoadScene (int buildIndex)
		{
			if (!scenes.ContainsKey (buildIndex)) {
				Debug.LogError ("Scene " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation ();
			if (inFrame)
				pendingLoad = (buildIndex, op);
			else
				Load (buildIndex, op);
			return op;
		}

		// Destroys every object not kept, builds the scene, then sends OnLevelWasLoaded to all.
		static void Load (int index, AsyncOperation op)
		{
			Lifecycle.DestroyRoots (false);
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes [index].name;
			try {
				scenes [index].build ();
			} catch (Exception e) {
				Debug.LogException (e);
			}
			Lifecycle.Broadcast ("OnLevelWasLoaded", index);
			op.isDone = true;
		}

		public static void Frame ()
		{
			inFrame = true;
			try {
				Time.NewFrame (frameTime);
				Input.NewFrame ();
				Lifecycle.RunStarts ();
				fixedAccum += Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && fixedAccum >= Time.fixedDeltaTime - 1e-6) {
					fixedAccum -= Time.fixedDeltaTime;
					Time.inFixedStep = true;
					Lifecycle.Each ("FixedUpdate");
					Physics2DSim.Step (Time.fixedDeltaTime);
					Time.inFixedStep = false;
				}
				Lifecycle.RunStarts ();
				Lifecycle.Each ("Update");
				Coroutines.Tick (false);
				Lifecycle.Each ("LateUpdate");
				Coroutines.Tick (true);
				Lifecycle.ProcessDestroys ();
			} finally {
				Time.inFixedStep = false;
				inFrame = false;
			}
			if (pendingLoad is (int index, AsyncOperation op)) {
				pendingLoad = null;
				Load (index, op);
			}
		}

		public static void Run (float seconds)
		{
			int frames = (int)Math.Ceiling (seconds / frameTime - 1e-4);
			for (int i = 0; i < frames; i++)
				Frame ();
		}

		/// <summary>A clean world: every object destroyed (kept ones too), time, input, screen,
		/// application state, random seed and error count reset. Registered scenes stay.</summary>
		public static void Reset ()
		{
			pendingLoad = null;
			Lifecycle.DestroyRoots (true);
			Lifecycle.Clear ();
			Coroutines.Clear ();
			Physics2DSim.Clear ();
			fixedAccum = 0;
			Time.Reset ();
			Input.Reset ();
			Screen.Reset ();
			Application.Reset ();
			Random.InitState (0);
			PlayerPrefs.Unload ();
			Resources.ClearCache ();
			Debug.errorCount = 0;
		}
	}
}
