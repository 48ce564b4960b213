// Stand-in for the Facebook SDK for Unity (Facebook.Unity, v7 API): a local sign-in/social service.
// The user, friends and requests come from a small JSON file (FB.userFile); scores, photos and requests change in memory.
// Log-in, Graph and request answers come back on the next frame, as the network and dialog replies would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND }

	public interface IResult {
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface IGraphResult : IResult {
		Texture2D Texture { get; }
	}
	public interface ILoginResult : IResult {}
	public interface IAppRequestResult : IResult {}

	sealed class FBResult : IGraphResult, ILoginResult, IAppRequestResult {
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }
	}

	// Calls the answers due on the next frame; kept across scenes.
	sealed class FBCallbacks : MonoBehaviour {
		internal readonly List<Action> due = new List<Action>();

		void Update() {
			Action[] now = due.ToArray();
			due.Clear();
			foreach (Action a in now) a();
		}
	}

	public sealed class FB {
		// Stand-in only: a request sent with AppRequest.
		public class SentRequest {
			public List<string> to;
		}
		// Stand-in only: a photo posted to me/photos.
		public class Photo {
			public string message;
			public byte[] image;
		}

		// Stand-in only: the local user's file, e.g. {"id","name","first_name","last_name","score",
		// "friends":[{"id","name","installed","score"}], "requests":[{"id","from":{"id","name"},"data",
		// "application":{"namespace"}}], "cancel_app_requests":false, "cancel_publish":false}. No file:
		// log-in is cancelled.
		public static string userFile = Environment.GetEnvironmentVariable("FB_USER_FILE");
		public static readonly List<SentRequest> sentRequests = new List<SentRequest>();
		public static readonly List<Photo> photos = new List<Photo>();

		static Dictionary<string, object> user;
		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static int nextId = 1000;
		static FBCallbacks callbacks;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
			// Ignores onHideUnity and authResponse and calls onInitComplete before returning; the
			// SDK uses onHideUnity to report when Unity is hidden behind its dialogs.
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		/// <summary>
		/// Does nothing here, whereas the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp() {
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			// A logged-in user whose file has "cancel_publish" when asked cancels the publish dialog and
			// stays logged in.
			if (IsLoggedIn && true.Equals(LoadUser()?.GetValueOrDefault("cancel_publish"))) Answer(callback, new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" });
			else LogIn(permissions, callback);
		}

		// Stand-in only: signs out; the next log-in reads the file again.
		public static void LogOut() {
			IsLoggedIn = false;
			user = null;
		}

		// Stand-in only: back to the state before Init (tests).
		public static void Reset() {
			LogOut();
			IsInitialized = false;
			sentRequests.Clear();
			photos.Clear();
			if (callbacks != null) callbacks.due.Clear();
		}

		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult {
			if (callback == null) return;
			if (callbacks == null) {
				GameObject go = new GameObject("FB callbacks");
				UnityEngine.Object.DontDestroyOnLoad(go);
				callbacks = go.AddComponent<FBCallbacks>();
			}
			callbacks.due.Add(() => callback(result));
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			FBResult r;
			if (!IsInitialized) {
				r = Fail("FB.Init has not been called");
			} else {
				if (!IsLoggedIn) {
					user = LoadUser();
					IsLoggedIn = user != null;
				}
				// Any permissions are echoed back as granted, whereas the SDK reports only those
				// the user grants in its login dialog.
				r = IsLoggedIn
					? Ok(new Dictionary<string, object> { { "user_id", Str(user, "id") }, { "access_token", "local-" + Str(user, "id") }, { "granted_permissions", permissions ?? new string[0] } })
					: new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
			}
			Answer(callback, r);
		}

		static Dictionary<string, object> LoadUser() {
			if (string.IsNullOrEmpty(userFile) || !File.Exists(userFile)) return null;
			return MiniJSON.Json.Deserialize(File.ReadAllText(userFile)) as Dictionary<string, object>;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
			FBResult r = Graph(query, method, formData ?? new Dictionary<string, string>(), null);
			Answer(callback, r);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData) {
			Dictionary<string, string> fields = new Dictionary<string, string>();
			Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			if (formData != null) {
				foreach (KeyValuePair<string, string> f in formData.fields) fields[f.Key] = f.Value;
				foreach (var f in formData.files) files[f.name] = f.data;
			}
			FBResult r = Graph(query, method, fields, files);
			Answer(callback, r);
		}

		// Answers the Graph paths the game asks for.
		static FBResult Graph(string query, HttpMethod method, IDictionary<string, string> form, Dictionary<string, byte[]> files) {
			if (!IsLoggedIn) return Fail("User is not logged in");
			string path = query.TrimStart('/');
			string args = "";
			int q = path.IndexOf('?');
			if (q >= 0) {
				args = path.Substring(q + 1);
				path = path.Substring(0, q);
			}
			string me = Str(user, "id");
			string[] parts = path.Split('/');
			if (parts[0] == "me") parts[0] = me;
			string edge = parts.Length == 2 ? parts[1] : null;

			if (method == HttpMethod.DELETE) {
				List<object> reqs = List(user, "requests");
				int removed = reqs.RemoveAll(x => Str(x as Dictionary<string, object>, "id") == path);
				return removed > 0 ? Ok(new Dictionary<string, object> { { "success", true } }) : Fail("Unknown object: " + path);
			}
			if (method == HttpMethod.POST) {
				if (parts[0] == me && edge == "scores") {
					long s;
					if (!form.ContainsKey("score") || !long.TryParse(form["score"], out s)) return Fail("Missing score");
					user["score"] = s;
					return Ok(new Dictionary<string, object> { { "success", true } });
				}
				if (parts[0] == me && edge == "photos") {
					byte[] image = null;
					if (files != null) files.TryGetValue("image", out image);
					string message;
					form.TryGetValue("message", out message);
					photos.Add(new Photo { message = message, image = image });
					return Ok(new Dictionary<string, object> { { "id", (nextId++).ToString() } });
				}
				return Fail("Unsupported post: " + query);
			}
			if (parts.Length == 1 && parts[0] == me) {
				return Ok(new Dictionary<string, object> {
					{ "id", me }, { "name", Str(user, "name") }, { "first_name", Str(user, "first_name") }, { "last_name", Str(user, "last_name") }
				});
			}
			if (parts[0] == me && edge == "friends") {
				return Ok(new Dictionary<string, object> { { "data", Friends().Select(f => new Dictionary<string, object> {
					{ "id", Str(f, "id") }, { "name", Str(f, "name") }, { "installed", Installed(f) } }).ToList() } });
			}
			if (parts[0] == me && edge == "apprequests") {
				return Ok(new Dictionary<string, object> { { "data", List(user, "requests") } });
			}
			if (edge == "scores") {
				// The user and the friends who play, best first (or only the user for me/scores).
				List<Dictionary<string, object>> players = new List<Dictionary<string, object>> { user };
				if (parts[0] != me) players.AddRange(Friends().Where(Installed));
				return Ok(new Dictionary<string, object> { { "data", players.Select(p => new Dictionary<string, object> {
					{ "user", new Dictionary<string, object> { { "id", Str(p, "id") }, { "name", Str(p, "name") } } },
					{ "score", Score(p) } }).OrderByDescending(e => (long)e["score"]).ToList() } });
			}
			if (edge == "picture") {
				string url = "https://graph.facebook.com/" + parts[0] + "/picture" + (args == "" ? "" : "?" + args.Replace("redirect=false", "").Trim('&'));
				if (args.Contains("redirect=false")) {
					return Ok(new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url }, { "is_silhouette", false } } } });
				}
				// The picture edge gives a blank 50×50 texture here, whereas the SDK gives the
				// downloaded profile picture.
				return new FBResult { Texture = new Texture2D(50, 50) };
			}
			return Fail("Unsupported path: " + query);
		}

		/// <summary>
		/// message, objectId, data and title are ignored here and only recipients are recorded,
		/// whereas the SDK sends them with the request.
		/// </summary>
		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
			FBResult r = Request(to);
			Answer(callback, r);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
			// No dialog is shown here: with no recipients, friends who do not play are picked
			// automatically and filters are ignored, whereas the SDK lets the user choose in its
			// friend selector.
			if (to == null && IsLoggedIn) {
				// The friend selector: friends who don't play, minus the excluded, up to the maximum.
				HashSet<string> skip = new HashSet<string>(excludeIds ?? new string[0]);
				to = Friends().Where(f => !Installed(f) && !skip.Contains(Str(f, "id"))).Select(f => Str(f, "id")).Take(maxRecipients ?? int.MaxValue).ToList();
			}
			FBResult r = Request(to);
			Answer(callback, r);
		}

		static FBResult Request(IEnumerable<string> to) {
			if (!IsLoggedIn) return Fail("User is not logged in");
			List<string> ids = to == null ? new List<string>() : to.ToList();
			if (user.ContainsKey("cancel_app_requests") && true.Equals(user["cancel_app_requests"]) || ids.Count == 0) {
				return new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
			}
			sentRequests.Add(new SentRequest { to = ids });
			return Ok(new Dictionary<string, object> { { "request", (nextId++).ToString() }, { "to", ids } });
		}

		static FBResult Ok(object reply) {
			return new FBResult { RawResult = JsonSerializer.Serialize(reply, jsonOptions) };
		}

		static FBResult Fail(string error) {
			return new FBResult { Error = error, RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }, jsonOptions) };
		}

		static IEnumerable<Dictionary<string, object>> Friends() {
			return List(user, "friends").OfType<Dictionary<string, object>>();
		}

		static bool Installed(Dictionary<string, object> f) {
			return f.ContainsKey("installed") && true.Equals(f["installed"]);
		}

		static long Score(Dictionary<string, object> p) {
			object s;
			return p.TryGetValue("score", out s) && s != null ? Convert.ToInt64(s) : 0L;
		}

		static string Str(Dictionary<string, object> d, string key) {
			object v;
			return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : "";
		}

		// The list under key, created when missing so that changes are kept.
		static List<object> List(Dictionary<string, object> d, string key) {
			object v;
			List<object> l = d.TryGetValue(key, out v) ? v as List<object> : null;
			if (l == null) d[key] = l = new List<object>();
			return l;
		}
	}
}
