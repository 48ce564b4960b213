// Stand-in for the Unity engine: PlayerPrefs, kept in a text file (one "type<TAB>key<TAB>value" a
// line) at a path the host may set; read when first used, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static string m_path = Path.Combine (Path.GetTempPath (), "unity-standin", "playerprefs.txt");
		static Dictionary<string, object> prefs;

		/// <summary>Stand-in only: the file; setting it drops what is in memory.</summary>
		public static string path { get => m_path; set { m_path = value; prefs = null; } }

		internal static void Unload () => prefs = null;

		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null)
					return prefs;
				prefs = new Dictionary<string, object> ();
				if (File.Exists (m_path))
					foreach (string line in File.ReadAllLines (m_path)) {
						string[] p = line.Split ('\t');
						if (p.Length != 3)
							continue;
						string key = Unescape (p [1]), v = Unescape (p [2]);
						prefs [key] = p [0] == "int" ? int.Parse (v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}

		static string Escape (string s) => s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n").Replace ("\r", "\\r");

		static string Unescape (string s)
		{
			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				char c = s [i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s [++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append (c);
			}
			return sb.ToString ();
		}

		static T Get<T> (string key, T defaultValue) => Prefs.TryGetValue (key, out object v) && v is T t ? t : defaultValue;

		public static int GetInt (string key) => Get (key, 0);
		public static int GetInt (string key, int defaultValue) => Get (key, defaultValue);
		/// <summary>
		/// The file holds only int and string values and there is no SetFloat, so nothing is ever
		/// stored as a float here and GetFloat always returns its default.
		/// </summary>
		public static float GetFloat (string key, float defaultValue) => Get (key, defaultValue);
		public static string GetString (string key) => Get (key, "");
		public static string GetString (string key, string defaultValue) => Get (key, defaultValue);
		/// <summary>
		/// Changes stay in memory until Save is called. Unity also writes them when the application
		/// quits, which this stub never does.
		/// </summary>
		public static void SetInt (string key, int value) => Prefs [key] = value;
		public static void SetString (string key, string value) => Prefs [key] = value ?? "";
		public static bool HasKey (string key) => Prefs.ContainsKey (key);
		public static void DeleteKey (string key) => Prefs.Remove (key);

		/// <summary>Removes every key, from the file too.</summary>
		public static void DeleteAll ()
		{
			Prefs.Clear ();
			Save ();
		}

		public static void Save ()
		{
			StringBuilder sb = new StringBuilder ();
			foreach (var kv in Prefs) {
				string type = kv.Value is int ? "int" : "string";
				string v = Convert.ToString (kv.Value, CultureInfo.InvariantCulture);
				sb.Append (type).Append ('\t').Append (Escape (kv.Key)).Append ('\t').Append (Escape (v)).Append ('\n');
			}
			Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (m_path)));
			File.WriteAllText (m_path, sb.ToString ());
		}
	}
}
