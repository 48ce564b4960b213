// Stand-in for the Unity engine: TextAsset and Resources, which read the files of src/Resources as
// copied beside the program: text files give a TextAsset, .png files a Texture2D of the picture's
// size (or a Sprite of it when one is asked for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		internal byte[] bytes;
		public string text => Encoding.UTF8.GetString (bytes).TrimStart ('\uFEFF');
	}

	public static class Resources
	{
		static readonly string[] textExt = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object> ();

		static string Root => Path.Combine (AppContext.BaseDirectory, "Resources");

		internal static void ClearCache () => cache.Clear ();

		public static T Load<T> (string path) where T : Object => (T)Load (path, typeof (T));

		/// <summary>The asset at the path (no extension), of the type asked for, or null.</summary>
		public static Object Load (string path, Type systemTypeInstance)
		{
			string dir = Path.Combine (Root, Path.GetDirectoryName (path) ?? "");
			string name = Path.GetFileName (path);
			if (!Directory.Exists (dir))
				return null;
			foreach (string file in Directory.GetFiles (dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension (file) == name) {
					Object o = FromFile (file, systemTypeInstance);
					if (o != null)
						return o;
				}
			return null;
		}

		/// <summary>Every asset of the type in the folder (and below), by file name order.</summary>
		public static T[] LoadAll<T> (string path) where T : Object
		{
			List<T> list = new List<T> ();
			string dir = Path.Combine (Root, path);
			if (Directory.Exists (dir)) {
				string[] files = Directory.GetFiles (dir, "*", SearchOption.AllDirectories);
				Array.Sort (files, StringComparer.Ordinal);
				foreach (string file in files) {
					Object o = FromFile (file, typeof (T));
					if (o != null)
						list.Add ((T)o);
				}
			}
			return list.ToArray ();
		}

		public static AsyncOperation UnloadUnusedAssets () => AsyncOperation.Done ();

		static Object FromFile (string file, Type type)
		{
			if (cache.TryGetValue ((file, type), out Object cached))
				return cached;
			string ext = Path.GetExtension (file).ToLowerInvariant ();
			string name = Path.GetFileNameWithoutExtension (file);
			Object o = null;
			if (Array.IndexOf (textExt, ext) >= 0) {
				if (type.IsAssignableFrom (typeof (TextAsset)))
					o = new TextAsset { bytes = File.ReadAllBytes (file) };
			} else if (ext == ".png") {
				byte[] png = File.ReadAllBytes (file);
				int w = png.Length >= 24 ? ReadInt (png, 16) : 0, h = png.Length >= 24 ? ReadInt (png, 20) : 0;
				Texture2D tex = new Texture2D (w, h) { name = name };
				if (type == typeof (Sprite))
					o = Sprite.Create (tex, new Rect (0f, 0f, w, h), new Vector2 (0.5f, 0.5f));
				else if (type.IsAssignableFrom (typeof (Texture2D)))
					o = tex;
			}
			if (o == null)
				return null;
			o.name = name;
			cache [(file, type)] = o;
			return o;
		}

		// A big-endian int, as the PNG header holds the width and height.
		static int ReadInt (byte[] b, int at) => b [at] << 24 | b [at + 1] << 16 | b [at + 2] << 8 | b [at + 3];
	}
}
