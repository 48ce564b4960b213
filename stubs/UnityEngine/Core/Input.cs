// Stand-in for the Unity engine: Input, read by the scripts, with its state set by the host through
// the stand-in-only members (SetKey, SetMouse, SetTouch, SetAxis, SetButton, target...). The state
// is taken at the start of each frame, so "down"/"up" edges last exactly one frame. A touch also
// drives mouse button 0, as Unity does on a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		// What the host holds now, and the snapshot of the current and previous frame.
		static HashSet<KeyCode> keys = new HashSet<KeyCode> (), frameKeys = new HashSet<KeyCode> (), lastKeys = new HashSet<KeyCode> ();
		static HashSet<string> buttons = new HashSet<string> (), frameButtons = new HashSet<string> (), lastButtons = new HashSet<string> ();
		static Dictionary<string, float> axes = new Dictionary<string, float> ();
		static bool mouseDown, frameMouse, lastMouse, touchDown, touchWas;
		static Vector3 mousePos, frameMousePos;
		static Vector2 touchPos, lastTouchPos;
		static Touch[] frameTouches = new Touch[0];

		/// <summary>Stand-in only: the object that the current touch or mouse is over (Physics.Raycast hits it).</summary>
		public static GameObject target;
		/// <summary>Stand-in only: the names GetJoystickNames gives.</summary>
		public static string[] joystickNames = new string[0];
		/// <summary>Stand-in only settable: the device's orientation.</summary>
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;

		public static void SetKey (KeyCode key, bool down)
		{
			if (down) keys.Add (key); else keys.Remove (key);
		}

		public static void SetButton (string buttonName, bool down)
		{
			if (down) buttons.Add (buttonName); else buttons.Remove (buttonName);
		}

		public static void SetAxis (string axisName, float value) => axes [axisName] = value;

		/// <summary>Mouse button 0 held or not, and the pointer's screen position.</summary>
		public static void SetMouse (bool down, Vector3 position)
		{
			mouseDown = down;
			mousePos = position;
		}

		/// <summary>One finger: Began on its first frame, then Moved or Stationary, Ended on the frame
		/// after it is let go, then gone.</summary>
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
			if (touchDown) {
				TouchPhase phase = !touchWas ? TouchPhase.Began : touchPos != lastTouchPos ? TouchPhase.Moved : TouchPhase.Stationary;
				frameTouches = new[] { new Touch { position = touchPos, phase = phase, deltaPosition = touchWas ? touchPos - lastTouchPos : Vector2.zero } };
			} else if (touchWas)
				frameTouches = new[] { new Touch { position = touchPos, phase = TouchPhase.Ended, deltaPosition = touchPos - lastTouchPos } };
			else
				frameTouches = new Touch[0];
			touchWas = touchDown;
			lastTouchPos = touchPos;
			lastMouse = frameMouse;
			frameMouse = mouseDown || touchDown;
			frameMousePos = touchDown || touchWas && !mouseDown ? (Vector3)touchPos : mousePos;
		}

		internal static void Reset ()
		{
			keys.Clear (); frameKeys.Clear (); lastKeys.Clear ();
			buttons.Clear (); frameButtons.Clear (); lastButtons.Clear ();
			axes.Clear ();
			mouseDown = frameMouse = lastMouse = touchDown = touchWas = false;
			mousePos = frameMousePos = Vector3.zero;
			touchPos = lastTouchPos = Vector2.zero;
			frameTouches = new Touch[0];
			target = null;
			joystickNames = new string[0];
			deviceOrientation = DeviceOrientation.LandscapeLeft;
		}

		public static bool GetKey (KeyCode key) => frameKeys.Contains (key);
		public static bool GetKeyDown (KeyCode key) => frameKeys.Contains (key) && !lastKeys.Contains (key);
		public static bool GetKeyUp (KeyCode key) => !frameKeys.Contains (key) && lastKeys.Contains (key);
		public static bool GetKey (string name) => GetKey (KeyOf (name));
		public static bool GetKeyDown (string name) => GetKeyDown (KeyOf (name));

		// Unity's key names: "a", "1", "space", "escape", "up", "left alt"...
		static KeyCode KeyOf (string name)
		{
			string n = name.Replace (" ", "");
			if (n.Length == 1 && char.IsDigit (n [0]))
				n = "Alpha" + n;
			else if (n == "up" || n == "down" || n == "left" || n == "right")
				n += "Arrow";
			else if (n == "enter")
				n = "Return";
			else if (n.EndsWith ("ctrl"))
				n = n.Replace ("ctrl", "Control");
			if (Enum.TryParse (n, true, out KeyCode key))
				return key;
			throw new ArgumentException ("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton (int button) => button == 0 && frameMouse;
		public static bool GetMouseButtonDown (int button) => button == 0 && frameMouse && !lastMouse;
		public static bool GetMouseButtonUp (int button) => button == 0 && !frameMouse && lastMouse;
		public static Vector3 mousePosition => frameMousePos;

		public static int touchCount => frameTouches.Length;
		public static Touch[] touches => (Touch[])frameTouches.Clone ();
		public static Touch GetTouch (int index) => frameTouches [index];

		public static float GetAxis (string axisName) => axes.TryGetValue (axisName, out float v) ? v : 0f;
		public static bool GetButton (string buttonName) => frameButtons.Contains (buttonName);
		public static bool GetButtonDown (string buttonName) => frameButtons.Contains (buttonName) && !lastButtons.Contains (buttonName);
		public static bool GetButtonUp (string buttonName) => !frameButtons.Contains (buttonName) && lastButtons.Contains (buttonName);

		public static string[] GetJoystickNames () => (string[])joystickNames.Clone ();
	}
}
