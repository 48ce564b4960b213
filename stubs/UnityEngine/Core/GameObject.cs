// Stand-in for the Unity engine: GameObject (components, active state, tag, layer, finders and
// SendMessage to every component's method of that name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component> ();
		internal bool m_active = true, keep;
		string m_tag = "Untagged";

		public int layer;

		public GameObject (string name)
		{
			this.name = name;
			Attach (new Transform ());
			Lifecycle.Register (this);
		}

		// A bare object for Instantiate's copies: no Transform, not registered yet.
		internal GameObject (string name, bool bare) { this.name = name; }

		internal void Attach (Component c)
		{
			c.m_go = this;
			comps.Add (c);
		}

		public GameObject gameObject => this;
		public Transform transform => comps.Count > 0 ? (Transform)comps [0] : null;
		public string tag { get => m_tag; set => m_tag = value; }
		public bool CompareTag (string tag) => m_tag == tag;

		public bool activeSelf => m_active;

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.m_parent)
					if (!t.m_go.m_active)
						return false;
				return !destroyed;
			}
		}

		/// <summary>OnEnable / OnDisable (and a first Awake) on the subtree whose state changes.</summary>
		public void SetActive (bool value)
		{
			if (m_active == value || destroyed)
				return;
			bool was = activeInHierarchy;
			m_active = value;
			if (was != activeInHierarchy)
				Lifecycle.Propagate (this, !was);
		}

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));

		/// <summary>Creates the component (any constructor visibility); awake at once on an active object.
		/// A Transform subtype (RectTransform) replaces the Transform, as Unity does.</summary>
		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			if (c is Transform nt) {
				Transform old = transform;
				if (type.IsInstanceOfType (old))
					return old;
				nt.TakeOver (old);
				comps [0] = nt;
				nt.m_go = this;
				old.destroyed = true;
				return nt;
			}
			if (c is MonoBehaviour)
				Lifecycle.InitSerialized (c, 0);
			Attach (c);
			Lifecycle.Register (c);
			if (activeInHierarchy)
				Lifecycle.Wake (c);
			return c;
		}

		public T GetComponent<T> ()
		{
			foreach (Component c in comps)
				if (c is T t)
					return t;
			return default;
		}

		public Component GetComponent (string type)
		{
			foreach (Component c in comps)
				if (c.GetType ().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T> ()
		{
			List<T> list = new List<T> ();
			foreach (Component c in comps)
				if (c is T t)
					list.Add (t);
			return list.ToArray ();
		}

		/// <summary>Depth first, this object included; active objects only.</summary>
		public T GetComponentInChildren<T> ()
		{
			if (!activeInHierarchy)
				return default;
			T found = GetComponent<T> ();
			if (found != null)
				return found;
			foreach (Transform child in transform.m_children) {
				found = child.m_go.GetComponentInChildren<T> ();
				if (found != null)
					return found;
			}
			return default;
		}

		/// <summary>Active objects only.</summary>
		public T[] GetComponentsInChildren<T> ()
		{
			List<T> list = new List<T> ();
			Collect (this, list);
			return list.ToArray ();
		}

		static void Collect<T> (GameObject go, List<T> list)
		{
			if (!go.m_active)
				return;
			foreach (Component c in go.comps)
				if (c is T t)
					list.Add (t);
			foreach (Transform child in go.transform.m_children)
				Collect (child.m_go, list);
		}

		internal T GetComponentInParent<T> ()
		{
			for (Transform t = transform; t != null; t = t.m_parent) {
				T found = t.m_go.GetComponent<T> ();
				if (found != null)
					return found;
			}
			return default;
		}

		public void SendMessage (string methodName) => Send (methodName, null, false);
		public void SendMessage (string methodName, object value) => Send (methodName, value, true);

		// Every component's method of that name, any visibility; active objects only (as Unity).
		void Send (string methodName, object value, bool hasArg)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in comps.ToArray ())
					received |= Lifecycle.Call (c, methodName, value, hasArg);
			if (!received)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>An active object by name, or by path "a/b/c" (leading '/' = from a root).</summary>
		public static GameObject Find (string name)
		{
			string[] parts = name.TrimStart ('/').Split ('/');
			bool fromRoot = name.StartsWith ("/");
			foreach (GameObject go in Lifecycle.objects) {
				if (go.destroyed || go.name != parts [parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) {
					t = t.m_parent;
					if (t == null || t.name != parts [i])
						break;
				}
				if (i < 0 && (!fromRoot || t.m_parent == null))
					return go;
			}
			return null;
		}
	}
}
