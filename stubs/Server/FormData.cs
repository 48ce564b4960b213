// Part of the game-server stand-in: reads posted form bodies, url-encoded or multipart/form-data.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Stubs.Server {
	static class FormData {
		// Text fields go to fields; a file part gives its file name there.
		internal static void Parse(byte[] body, string contentType, Dictionary<string, string> fields) {
			string ct = contentType ?? "";
			int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0) {
				ParseMultipart(body, ct.Substring(b + 9).Trim('"'), fields);
			} else {
				ParseUrlEncoded(Encoding.UTF8.GetString(body), fields);
			}
		}

		internal static void ParseUrlEncoded(string s, Dictionary<string, string> fields) {
			foreach (string pair in s.Split('&')) {
				if (pair == "") continue;
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq);
				string v = eq < 0 ? "" : pair.Substring(eq + 1);
				fields[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
		}

		static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields) {
			// Latin-1 keeps one char per byte, so parts can be cut as text and turned back into bytes.
			string all = Encoding.Latin1.GetString(body);
			foreach (string part in all.Split("--" + boundary)) {
				int headEnd = part.IndexOf("\r\n\r\n");
				if (headEnd < 0) continue;
				string head = part.Substring(0, headEnd);
				string name = HeaderValue(head, "name");
				if (name == null) continue;
				string value = part.Substring(headEnd + 4);
				if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				string fileName = HeaderValue(head, "filename");
				fields[name] = fileName ?? Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
			}
		}

		// A Content-Disposition parameter, quoted or not.
		static string HeaderValue(string head, string key) {
			int i = head.IndexOf(" " + key + "=");
			if (i < 0) i = head.IndexOf(";" + key + "=");
			if (i < 0) return null;
			int start = i + key.Length + 2;
			bool quoted = start < head.Length && head[start] == '"';
			if (quoted) start++;
			int end = quoted ? head.IndexOf('"', start) : head.IndexOfAny(new[] { ';', '\r', '\n' }, start);
			if (end < 0) end = quoted ? -1 : head.Length;
			return end < 0 ? null : head.Substring(start, end - start).Trim();
		}
	}
}
