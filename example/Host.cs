// The host's part that the example's commands and the tests share: start the world, touch an
// object, print a subtree. It holds no game logic.
using System;
using System.Text;
using UnityEngine;

public static class Host
{
	/// <summary>A fresh world: prefs in their own file, the game-server stand-in, scene 0 loaded.</summary>
	public static void Start (string prefsPath, bool clearPrefs)
	{
		EngineHost.Reset ();
		PlayerPrefs.path = prefsPath;
		if (clearPrefs)
			PlayerPrefs.DeleteAll ();
		PlayerPrefsM.Sync ();
		Constants.SERVER_URL = Stubs.Server.GameServer.Start ();
		Scenes.Register ();
		EngineHost.LoadScene (0);
		EngineHost.Run (1.5f);
	}

	public static GameObject Find (string path)
	{
		GameObject go = GameObject.Find (path);
		if (go == null)
			throw new ArgumentException ("no active object at " + path);
		return go;
	}

	/// <summary>Touches the object and lets go, through Input and the raycast; a UI Button there is
	/// pressed on letting go (its onClick), as the event system does.</summary>
	public static void Tap (string path)
	{
		GameObject go = Find (path);
		Vector2 pos = new Vector2 (Screen.width / 2, Screen.height / 2);
		Input.target = go;
		Input.SetTouch (true, pos);
		EngineHost.Run (0.1f);
		Input.SetTouch (false, pos);
		UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button> ();
		if (button != null)
			button.onClick.Invoke ();
		EngineHost.Frame ();
		Input.target = null;
		EngineHost.Run (0.5f);
	}

	public static string Show (string path)
	{
		StringBuilder sb = new StringBuilder ();
		Print (Find (path).transform, 0, sb);
		return sb.ToString ();
	}

	static void Print (Transform t, int depth, StringBuilder sb)
	{
		sb.Append (' ', depth * 2).Append (t.gameObject.activeSelf ? "+ " : "- ").Append (t.name);
		TextMesh tm = t.GetComponent<TextMesh> ();
		if (tm != null)
			sb.Append (" \"").Append (tm.text.Replace ("\n", "\\n")).Append ('"');
		UnityEngine.UI.Text ui = t.GetComponent<UnityEngine.UI.Text> ();
		if (ui != null)
			sb.Append (" \"").Append (ui.text.Replace ("\n", "\\n")).Append ('"');
		SpriteRenderer sr = t.GetComponent<SpriteRenderer> ();
		if (sr != null && sr.sprite != null)
			sb.Append (" [").Append (sr.sprite.name).Append (']');
		sb.Append ('\n');
		foreach (Transform c in t)
			Print (c, depth + 1, sb);
	}
}
