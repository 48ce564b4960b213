// Stand-in for Stan's Assets common code (SA.Common): the plugin result type and the scene singleton.
using UnityEngine;

namespace SA.Common.Models {
	public class Result {
		public Result(bool succeeded, string message = null) {
			IsSucceeded = succeeded;
			Message = message ?? string.Empty;
		}

		public bool IsSucceeded { get; private set; }
		public string Message { get; private set; }
	}
}

namespace SA.Common.Pattern {
	// Instance creates a GameObject with T, kept across scene loads, when there is none.
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		public static T Instance {
			get {
				if (instance == null) {
					instance = Object.FindObjectOfType<T>();
					if (instance == null) {
						GameObject go = new GameObject(typeof(T).Name);
						instance = go.AddComponent<T>();
						Object.DontDestroyOnLoad(go);
					}
				}
				return instance;
			}
		}

		public static bool IsDestroyed {
			get { return instance == null; }
		}
	}
}
