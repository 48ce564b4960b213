// Stand-in for the Unity engine's textures: Texture, TextureFormat and Texture2D keep a size; there
// are no pixels. Encoded images carry only the size (see ImageSize).
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this (width, height) { }

		// Copies from the screen: nothing is drawn.
		public void ReadPixels (Rect source, int destX, int destY) { }

		public void Apply () { }

		public byte[] EncodeToPNG () { return ImageSize.Png (width, height); }
		public byte[] EncodeToJPG (int quality) { return ImageSize.Jpg (width, height); }

		// Takes the size of a PNG or JPEG; anything else gives Unity's 8x8 "?" picture and false.
		public bool LoadImage (byte[] data)
		{
			int w, h;
			bool ok = ImageSize.Read (data, out w, out h);
			width = ok ? w : 8;
			height = ok ? h : 8;
			return ok;
		}
	}

	// Stand-in helper: the shortest PNG / JPEG byte arrays that hold a picture's size, and reading it back.
	static class ImageSize
	{
		public static byte[] Png (int w, int h)
		{
			MemoryStream m = new MemoryStream ();
			m.Write (new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] ihdr = new byte[13];
			BE (ihdr, 0, w);
			BE (ihdr, 4, h);
			ihdr[8] = 8; // bit depth
			ihdr[9] = 6; // RGBA
			Chunk (m, "IHDR", ihdr);
			Chunk (m, "IEND", new byte[0]);
			return m.ToArray ();
		}

		public static byte[] Jpg (int w, int h)
		{
			// SOI, a baseline SOF0 segment with the size, EOI.
			return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0, 0xFF, 0xD9 };
		}

		public static bool Read (byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
				return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H') {
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			// JPEG: walk the segments to the first start-of-frame marker.
			int i = 2;
			while (i + 9 < d.Length && d[i] == 0xFF) {
				int marker = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}

		static void BE (byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk (Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BE (head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			s.Write (head, 0, 8);
			s.Write (data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4];
			BE (c, 0, (int)~crc);
			s.Write (c, 0, 4);
		}
	}
}
