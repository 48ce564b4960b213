// Stand-in for the game's own web server (the *.php endpoints under Constants.SERVER_URL):
// a small HTTP server on 127.0.0.1 with in-memory state, started in-process by the host and the tests.
// Its starting state is read from the JSON file that GAME_SERVER_FILE names, if any.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stubs.Server {
	public static class GameServer {
		// An order of ad prints (buyAdsPrints.php); each click on a print uses one.
		public class AdOrder {
			public string userId, firstName, lastName, picLink;
			public int prints, printsLeft;
		}

		// Take this lock to read or seed the state while the server runs.
		public static readonly object Lock = new object();
		public static readonly List<AdOrder> orders = new List<AdOrder>();
		// Clicks received by each print owner (addAdClick.php).
		public static readonly Dictionary<string, int> adClicks = new Dictionary<string, int>();
		// The clicks each player made on prints (addUserClick.php).
		public static readonly Dictionary<string, int> userClicks = new Dictionary<string, int>();
		// Gems owed to a user for cancelled ads; answered once by rewardGemsForAdCancelled.php, then cleared.
		public static readonly Dictionary<string, int> gemsOwed = new Dictionary<string, int>();
		// Every path asked, in order.
		public static readonly List<string> calls = new List<string>();
		// Added to the real time by getServerTime.php.
		public static long timeOffsetSeconds;
		public static string shareUrl = "https://example.com/runner/share";
		// The starting state, read by the first Start and by Reset: {"orders":[{"userId","firstName",
		// "lastName","picLink","prints"}],"gemsOwed":{"<userId>":n}}; a picLink that is a file path
		// (absolute or from the file's folder) is given out as a file:// URL.
		public static string stateFile = Environment.GetEnvironmentVariable("GAME_SERVER_FILE");
		static readonly string selfiesFolder = DefaultSelfiesFolder();

		static HttpListener listener;
		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static string baseUrl;

		static string DefaultSelfiesFolder() {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "SelfiesPhotos");
			return Directory.Exists(dir) ? dir : null;
		}

		// Starts once; returns the base URL ending in "/".
		public static string Start() {
			lock (Lock) {
				if (listener != null) return baseUrl;
				Reset();
				for (int attempt = 0; ; attempt++) {
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					string url = "http://127.0.0.1:" + port + "/";
					HttpListener l = new HttpListener();
					l.Prefixes.Add(url);
					try {
						l.Start();
					} catch (HttpListenerException) {
						l.Close();
						if (attempt < 10) continue;
						throw;
					}
					listener = l;
					baseUrl = url;
					break;
				}
				HttpListener current = listener;
				Task.Run(() => Serve(current));
				return baseUrl;
			}
		}

		public static void Reset() {
			lock (Lock) {
				orders.Clear();
				adClicks.Clear();
				userClicks.Clear();
				gemsOwed.Clear();
				calls.Clear();
				timeOffsetSeconds = 0;
				if (string.IsNullOrEmpty(stateFile)) return;
				StartState start = JsonSerializer.Deserialize<StartState>(File.ReadAllText(stateFile), new JsonSerializerOptions { IncludeFields = true });
				foreach (AdOrder o in start.orders ?? new List<AdOrder>()) {
					Uri link;
					if (!Uri.TryCreate(o.picLink, UriKind.Absolute, out link))
						link = new Uri(Path.GetFullPath(o.picLink, Path.GetDirectoryName(Path.GetFullPath(stateFile))));
					o.picLink = link.AbsoluteUri;
					o.printsLeft = o.prints;
					orders.Add(o);
				}
				foreach (KeyValuePair<string, int> g in start.gemsOwed ?? new Dictionary<string, int>()) gemsOwed[g.Key] = g.Value;
			}
		}

		class StartState {
			public List<AdOrder> orders;
			public Dictionary<string, int> gemsOwed;
		}

		static async Task Serve(HttpListener l) {
			while (l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = await l.GetContextAsync();
				} catch (Exception) {
					return;
				}
				try {
					Handle(ctx);
				} catch (Exception e) {
					Console.WriteLine("GameServer: " + e.Message);
					try {
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
					} catch (Exception) {}
				}
			}
		}

		static void Handle(HttpListenerContext ctx) {
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			Dictionary<string, string> f = ReadForm(ctx.Request);
			byte[] body;
			string type = "text/html; charset=utf-8";
			int status = 200;
			lock (Lock) {
				calls.Add(path);
				string file = null;
				if (path.StartsWith("selfies/thumbs/")) file = SelfiePath(path.Substring("selfies/thumbs/".Length));
				else if (path.StartsWith("selfies/orig/")) file = SelfiePath(path.Substring("selfies/orig/".Length));
				if (file != null) {
					body = File.ReadAllBytes(file);
					type = file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : "image/png";
				} else {
					object reply = Answer(path, f);
					if (reply == null) {
						status = 404;
						body = Encoding.UTF8.GetBytes("Not found");
					} else {
						// Some text around the JSON, as the real server sends.
						body = Encoding.UTF8.GetBytes("\n<!-- server -->\n" + JsonSerializer.Serialize(reply, jsonOptions) + "\n");
					}
				}
			}
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		static object Ok(params object[] data) {
			return new Dictionary<string, object> { { "status", "OK" }, { "data", data } };
		}

		static object Answer(string path, Dictionary<string, string> f) {
			string user = Field(f, "user_fb_id");
			switch (path) {
			case "buyAdsPrints.php":
				if (user == "") return new Dictionary<string, object> { { "status", "ERROR" }, { "data", new object[] { new Dictionary<string, string> { { "return", "false" } } } } };
				int prints = Int(f, "prints_nb");
				orders.Add(new AdOrder {
					userId = user, firstName = Field(f, "first_name"), lastName = Field(f, "last_name"),
					prints = prints, printsLeft = prints, picLink = Field(f, "pic_link")
				});
				return Ok(new Dictionary<string, string> { { "return", "true" } });
			case "addAdClick.php": {
				int n = Int(f, "clic_nb");
				int c;
				adClicks.TryGetValue(user, out c);
				adClicks[user] = c + n;
				// The clicks use up the owner's prints, oldest order first.
				foreach (AdOrder o in orders.Where(o => o.userId == user)) {
					int used = Math.Min(n, o.printsLeft);
					o.printsLeft -= used;
					n -= used;
				}
				return Ok(new Dictionary<string, string> { { "return", "true" } });
			}
			case "addUserClick.php": {
				int c;
				userClicks.TryGetValue(user, out c);
				userClicks[user] = c + Int(f, "clic_nb");
				return Ok(new Dictionary<string, string> { { "return", "true" } });
			}
			case "rewardGemsForAdCancelled.php": {
				int gems;
				gemsOwed.TryGetValue(user, out gems);
				gemsOwed.Remove(user);
				return Ok(new Dictionary<string, object> { { "reward_gems", gems } });
			}
			case "getAdsUsers.php": {
				List<object> list = new List<object>();
				foreach (AdOrder o in orders) {
					if (o.printsLeft <= 0 || list.Any(x => (string)((Dictionary<string, object>)x)["user_fb_id"] == o.userId)) continue;
					int c;
					adClicks.TryGetValue(o.userId, out c);
					list.Add(new Dictionary<string, object> {
						{ "user_fb_id", o.userId }, { "first_name", o.firstName }, { "last_name", o.lastName },
						{ "pic_url", o.picLink }, { "clicks", c }
					});
				}
				return Ok(list.ToArray());
			}
			case "getServerTime.php":
				return Ok(new Dictionary<string, object> { { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timeOffsetSeconds } });
			case "getShareUrl.php":
				return Ok(new Dictionary<string, string> { { "url", shareUrl } });
			case "getSelfieThumbs.php": {
				List<object> list = new List<object>();
				if (selfiesFolder != null && Directory.Exists(selfiesFolder)) {
					foreach (string file in Directory.GetFiles(selfiesFolder).OrderBy(x => x)) {
						if (IsPicture(file)) list.Add(new Dictionary<string, string> { { "image_name", Path.GetFileName(file) } });
					}
				}
				return Ok(list.ToArray());
			}
			}
			return null;
		}

		static bool IsPicture(string file) {
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".png" || ext == ".jpg";
		}

		// The picture of that name in the selfies folder, or null.
		static string SelfiePath(string name) {
			name = Path.GetFileName(Uri.UnescapeDataString(name));
			if (selfiesFolder == null || name == "") return null;
			string file = Path.Combine(selfiesFolder, name);
			return File.Exists(file) && IsPicture(file) ? file : null;
		}

		static string Field(Dictionary<string, string> f, string key) {
			string v;
			return f.TryGetValue(key, out v) && v != null ? v : "";
		}

		static int Int(Dictionary<string, string> f, string key) {
			int v;
			return int.TryParse(Field(f, key), out v) ? v : 0;
		}

		// Query string and posted fields (url-encoded or multipart/form-data).
		static Dictionary<string, string> ReadForm(HttpListenerRequest req) {
			Dictionary<string, string> f = new Dictionary<string, string>();
			FormData.ParseUrlEncoded(req.Url.Query.TrimStart('?'), f);
			if (!req.HasEntityBody) return f;
			byte[] data;
			using (MemoryStream ms = new MemoryStream()) {
				req.InputStream.CopyTo(ms);
				data = ms.ToArray();
			}
			FormData.Parse(data, req.ContentType, f);
			return f;
		}
	}
}
