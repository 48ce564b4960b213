// The example host: plays the Unity player's part. It starts the game (scene 0), then reads one
// command a line from standard input until it ends:
//   run S | tap PATH | send PATH METHOD [ARG] | hold KEY | release KEY | show PATH | prefs | quit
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
				case "hold": Input.SetKey ((KeyCode)Enum.Parse (typeof (KeyCode), w [1], true), true); break;
				case "release": Input.SetKey ((KeyCode)Enum.Parse (typeof (KeyCode), w [1], true), false); break;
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
}
