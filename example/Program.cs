// The example host: plays the Unity player's part. It starts the game (scene 0), then reads one
// command a line from standard input until it ends:
//   run S | tap PATH | send PATH METHOD [ARG] | type PATH TEXT | hold KEY | release KEY | pad [NAME]
//   | axis NAME VALUE | show PATH | prefs | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main (string[] args)
	{
		Host.Start (Path.Combine (Path.GetTempPath (), "runner-prefs.txt"), false);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] w = line.Trim ().Split (' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			try {
				switch (w [0]) {
				case "run": EngineHost.Run (float.Parse (w [1], CultureInfo.InvariantCulture)); break;
				case "tap": Host.Tap (w [1]); break;
				case "send":
					if (w.Length > 3) Host.Find (w [1]).SendMessage (w [2], w [3]);
					else Host.Find (w [1]).SendMessage (w [2]);
					EngineHost.Frame ();
					break;
				case "type": Host.Find (w [1]).GetComponent<UnityEngine.UI.InputField> ().text = Rest (line, 2); break;
				case "hold": Hold (w [1], true); break;
				case "release": Hold (w [1], false); break;
				case "pad": Input.joystickNames = w.Length > 1 ? new[] { Rest (line, 1) } : new string[0]; break;
				case "axis": Input.SetAxis (w [1], float.Parse (w [2], CultureInfo.InvariantCulture)); break;
				case "show": Console.Write (Host.Show (w [1])); break;
				case "prefs": Console.Write (File.Exists (PlayerPrefs.path) ? File.ReadAllText (PlayerPrefs.path) : ""); break;
				case "quit": return;
				default: Console.WriteLine ("unknown command: " + w [0]); break;
				}
			} catch (Exception e) {
				Console.WriteLine ("error: " + e.Message);
			}
		}
	}

	// The line after its first n words.
	static string Rest (string line, int n)
	{
		string[] w = line.Trim ().Split (' ', n + 1, StringSplitOptions.RemoveEmptyEntries);
		return w.Length > n ? w [n].Trim () : "";
	}

	// A key when NAME is a KeyCode, else a virtual button (Jump, Fire).
	static void Hold (string name, bool down)
	{
		if (Enum.TryParse (name, true, out KeyCode key))
			Input.SetKey (key, down);
		else
			Input.SetButton (name, down);
	}
}
