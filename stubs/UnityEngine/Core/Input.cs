// Stand-in for the Unity engine: Input, read by the scripts, with its state set by the host through
// the stand-in-only members (SetKey, SetTouch, SetAxis, SetButton, target...). The state is taken at
// the start of each frame, so "down" edges last exactly one frame. A touch also drives mouse button
// 0, as Unity does on a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; internal set; }
	}

	public static class Input
	{
		// What the host holds now, and the snapshot of the current and previous frame.
		static HashSet<KeyCode> keys = new HashSet<KeyCode> (), frameKeys = new HashSet<KeyCode> (), lastKeys = new HashSet<KeyCode> ();
		static HashSet<string> buttons = new HashSet<string> (), frameButtons = new HashSet<string> (), lastButtons = new HashSet<string> ();
		static Dictionary<string, float> axes = new Dictionary<string, float> ();
		static bool frameMouse, touchDown, touchWas;
		static Vector3 frameMousePos;
		static Vector2 touchPos;
		static Touch[] frameTouches = new Touch[0];

		/// <summary>Stand-in only: the object that the current touch is over (Physics.Raycast hits it).</summary>
		public static GameObject target;
		/// <summary>Stand-in only: the names GetJoystickNames gives.</summary>
		public static string[] joystickNames = new string[0];
		public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;

		public static void SetKey (KeyCode key, bool down)
		{
			if (down) keys.Add (key); else keys.Remove (key);
		}

		public static void SetButton (string buttonName, bool down)
		{
			if (down) buttons.Add (buttonName); else buttons.Remove (buttonName);
		}

		public static void SetAxis (string axisName, float value) => axes [axisName] = value;

		/// <summary>One finger, held or not; it is still there on the frame after it is let go, then gone.</summary>
		public static void SetTouch (bool down, Vector2 position)
		{
			touchDown = down;
			touchPos = position;
		}

		internal static void NewFrame ()
		{
			lastKeys = frameKeys;
			frameKeys = new HashSet<KeyCode> (keys);
			lastButtons = frameButtons;
			frameButtons = new HashSet<string> (buttons);
			frameTouches = touchDown || touchWas ? new[] { new Touch { position = touchPos } } : new Touch[0];
			frameMouse = touchDown;
			frameMousePos = touchDown ? (Vector3)touchPos : Vector3.zero;
			touchWas = touchDown;
		}

		internal static void Reset ()
		{
			keys.Clear (); frameKeys.Clear (); lastKeys.Clear ();
			buttons.Clear (); frameButtons.Clear (); lastButtons.Clear ();
			axes.Clear ();
			frameMouse = touchDown = touchWas = false;
			frameMousePos = Vector3.zero;
			touchPos = Vector2.zero;
			frameTouches = new Touch[0];
			target = null;
			joystickNames = new string[0];
		}

		public static bool GetKey (KeyCode key) => frameKeys.Contains (key);
		public static bool GetKeyDown (KeyCode key) => frameKeys.Contains (key) && !lastKeys.Contains (key);

		// Unity's key names: "space", "up", "left ctrl"...
		public static bool GetKey (string name)
		{
			string n = name.Replace (" ", "");
			if (n == "up")
				n = "UpArrow";
			else if (n.EndsWith ("ctrl"))
				n = n.Replace ("ctrl", "Control");
			if (Enum.TryParse (n, true, out KeyCode key))
				return GetKey (key);
			throw new ArgumentException ("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton (int button) => button == 0 && frameMouse;
		public static Vector3 mousePosition => frameMousePos;

		public static int touchCount => frameTouches.Length;
		public static Touch GetTouch (int index) => frameTouches [index];

		public static float GetAxis (string axisName) => axes.TryGetValue (axisName, out float v) ? v : 0f;
		public static bool GetButton (string buttonName) => frameButtons.Contains (buttonName);
		public static bool GetButtonDown (string buttonName) => frameButtons.Contains (buttonName) && !lastButtons.Contains (buttonName);

		public static string[] GetJoystickNames () => (string[])joystickNames.Clone ();
	}
}
