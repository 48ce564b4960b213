// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, done at once when the WWW is made
// (10 s timeout), so a coroutine that yields it goes on next frame. Only the local machine is
// reached; any other host answers with an error. A file:// URL reads the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)> ();

		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value ?? "")); }
		public void AddField (string fieldName, int i) { AddField (fieldName, i.ToString ()); }

		public void AddBinaryData (string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add ((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		// Url-encoded without files, multipart/form-data with them.
		internal HttpContent Content ()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent (fields);
			MultipartFormDataContent m = new MultipartFormDataContent ();
			foreach (KeyValuePair<string, string> f in fields)
				m.Add (new StringContent (f.Value, Encoding.UTF8), f.Key);
			foreach (var f in files) {
				ByteArrayContent b = new ByteArrayContent (f.data ?? new byte[0]);
				b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue (f.mimeType);
				m.Add (b, f.name, f.fileName);
			}
			return m;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient (new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds (2) }) { Timeout = TimeSpan.FromSeconds (10) };

		public string error { get; private set; }
		byte[] bytes;
		Texture2D tex;

		public WWW (string url) : this (url, (WWWForm)null) { }

		public WWW (string url, WWWForm form)
		{
			bytes = new byte[0];
			try {
				Uri uri = new Uri (url);
				if (uri.IsFile) {
					bytes = File.ReadAllBytes (uri.LocalPath);
					return;
				}
				if (!uri.IsLoopback)
					throw new HttpRequestException ("Cannot resolve destination host");
				HttpRequestMessage req = new HttpRequestMessage (form == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (form != null)
					req.Content = form.Content ();
				using (HttpResponseMessage res = client.Send (req)) {
					MemoryStream body = new MemoryStream ();
					res.Content.ReadAsStream ().CopyTo (body);
					bytes = body.ToArray ();
					if (!res.IsSuccessStatusCode)
						error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		public string text { get { return Encoding.UTF8.GetString (bytes); } }

		// A picture of the body's size (PNG or JPEG); other bodies give the 8x8 "?" picture.
		public Texture2D texture
		{
			get {
				if (tex == null) {
					tex = new Texture2D (2, 2);
					tex.LoadImage (bytes);
				}
				return tex;
			}
		}

		public void LoadImageIntoTexture (Texture2D texture) { texture.LoadImage (bytes); }

		public void Dispose () { bytes = new byte[0]; tex = null; }
	}
}
