// Stand-in for the Unity engine: the object model's inner workings (part of the engine, no Unity
// API): registries, message calls by reflection, activation, Start, destroy and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Collider2D> colliders2D = new List<Collider2D> ();
		internal static List<Rigidbody2D> bodies2D = new List<Rigidbody2D> ();
		static List<MonoBehaviour> pendingStart = new List<MonoBehaviour> ();
		static List<(Object obj, double due)> pendingDestroy = new List<(Object, double)> ();

		internal static void Register (GameObject go) => objects.Add (go);

		internal static void Register (Component c)
		{
			if (c is MonoBehaviour mb)
				behaviours.Add (mb);
			else if (c is Collider2D col)
				colliders2D.Add (col);
			else if (c is Rigidbody2D rb)
				bodies2D.Add (rb);
		}

		internal static void Clear ()
		{
			objects.Clear ();
			behaviours.Clear ();
			colliders2D.Clear ();
			bodies2D.Clear ();
			pendingStart.Clear ();
			pendingDestroy.Clear ();
		}

		// ---- messages ----

		static Dictionary<(Type, string, bool), (MethodInfo mi, Type arg)> methods = new Dictionary<(Type, string, bool), (MethodInfo, Type)> ();

		// The script's method of that name (any visibility, base classes too) taking 0 or 1 argument;
		// with an argument a 1-parameter method is preferred, without one a parameterless one.
		static (MethodInfo mi, Type arg) Find (Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			if (methods.TryGetValue (key, out var found))
				return found;
			MethodInfo zero = null, one = null;
			for (Type t = type; t != typeof (MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters ().Length;
					if (n == 0 && zero == null)
						zero = m;
					else if (n == 1 && one == null)
						one = m;
				}
			MethodInfo mi = hasArg ? one ?? zero : zero ?? one;
			found = (mi, mi != null && mi == one ? one.GetParameters () [0].ParameterType : null);
			methods [key] = found;
			return found;
		}

		internal static bool Has (MonoBehaviour mb, string name) => Find (mb.GetType (), name, false).mi != null;

		/// <summary>Calls a MonoBehaviour's method by name; an exception is logged as Unity does. A
		/// method that returns IEnumerator is started as a coroutine. False when there is no such method.</summary>
		internal static bool Call (Component c, string name, object arg, bool hasArg)
		{
			if (!(c is MonoBehaviour mb) || c.destroyed)
				return false;
			var (mi, argType) = Find (c.GetType (), name, hasArg);
			if (mi == null)
				return false;
			object[] args = null;
			if (argType != null)
				args = new[] { hasArg ? arg : argType.IsValueType ? Activator.CreateInstance (argType) : null };
			try {
				object r = mi.Invoke (c, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator e && !mb.destroyed && mb.m_go.activeInHierarchy)
					mb.StartCoroutine (e);
			} catch (Exception e) {
				Debug.LogException (e);
			}
			return true;
		}

		internal static void Message (MonoBehaviour mb, string name) => Call (mb, name, null, false);

		/// <summary>Sends a frame message (Update, FixedUpdate...) to every started, enabled, active script.</summary>
		internal static void Each (string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (mb.started && mb.enabled && !mb.destroyed && Has (mb, name) && mb.m_go.activeInHierarchy)
					Message (mb, name);
		}

		/// <summary>A message with one argument to every script on an active object.</summary>
		internal static void Broadcast (string name, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray ())
				if (mb.awoken && !mb.destroyed && mb.m_go.activeInHierarchy)
					Call (mb, name, arg, true);
		}

		// ---- activation and Start ----

		/// <summary>Awake once, then OnEnable if enabled; Start waits for the frame loop.</summary>
		internal static void Wake (Component c)
		{
			if (!(c is MonoBehaviour mb)) {
				c.awoken = true;
				return;
			}
			if (!mb.awoken) {
				mb.awoken = true;
				Message (mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.m_go.activeInHierarchy) {
				Message (mb, "OnEnable");
				QueueStart (mb);
			}
		}

		internal static void QueueStart (MonoBehaviour mb)
		{
			if (!mb.started)
				pendingStart.Add (mb);
		}

		internal static void RunStarts ()
		{
			MonoBehaviour[] list = pendingStart.ToArray ();
			pendingStart.Clear ();
			foreach (MonoBehaviour mb in list)
				if (!mb.started && !mb.destroyed && mb.enabled && mb.m_go.activeInHierarchy) {
					mb.started = true;
					Message (mb, "Start");
				}
		}

		/// <summary>The object's active-in-hierarchy state has just changed: wake or disable its
		/// components, then those of the children that are themselves active.</summary>
		internal static void Propagate (GameObject go, bool activate)
		{
			foreach (Component c in go.comps.ToArray ()) {
				// A script that deactivates its object while it wakes stops the rest.
				if (c.destroyed || c.m_go != go || activate && !go.activeInHierarchy)
					continue;
				if (activate)
					Wake (c);
				else if (c is MonoBehaviour mb) {
					if (mb.awoken && mb.enabled)
						Message (mb, "OnDisable");
					mb.StopAllCoroutines ();
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray ())
				if (child.m_go.m_active && child.m_parent == go.transform && (!activate || child.m_go.activeInHierarchy))
					Propagate (child.m_go, activate);
		}

		// ---- destroy ----

		internal static void QueueDestroy (Object obj, float t) => pendingDestroy.Add ((obj, Time.s_time + t));

		/// <summary>End of frame: the destroys that are due, then the registries are compacted.</summary>
		internal static void ProcessDestroys ()
		{
			var due = pendingDestroy.FindAll (d => d.due <= Time.s_time + 1e-5);
			pendingDestroy.RemoveAll (d => d.due <= Time.s_time + 1e-5);
			foreach (var d in due)
				DestroyNow (d.obj);
			objects.RemoveAll (o => o.destroyed);
			behaviours.RemoveAll (o => o.destroyed);
			colliders2D.RemoveAll (o => o.destroyed);
			bodies2D.RemoveAll (o => o.destroyed);
		}

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy)
					Propagate (go, false);
				Transform t = go.transform;
				t.m_parent?.m_children.Remove (t);
				t.m_parent = null;
				MarkDestroyed (go);
			} else if (obj is Transform) {
				Debug.LogError ("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) {
					if (mb.awoken && mb.enabled && mb.m_go.activeInHierarchy)
						Message (mb, "OnDisable");
					if (mb.awoken)
						Message (mb, "OnDestroy");
					mb.StopAllCoroutines ();
				}
				c.destroyed = true;
				c.m_go.comps.Remove (c);
			} else
				obj.destroyed = true;
		}

		static void MarkDestroyed (GameObject go)
		{
			foreach (Component c in go.comps.ToArray ()) {
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
					Message (mb, "OnDestroy");
				c.destroyed = true;
			}
			foreach (Transform child in go.transform.m_children.ToArray ())
				MarkDestroyed (child.m_go);
			go.destroyed = true;
		}

		/// <summary>Destroys every root object at once (all, or those not kept across loads).</summary>
		internal static void DestroyRoots (bool kept)
		{
			foreach (GameObject go in objects.ToArray ())
				if (!go.destroyed && go.transform.m_parent == null && (kept || !go.keep))
					DestroyNow (go);
			ProcessDestroys ();
		}

		internal static IEnumerable<Object> FindActive (Type type)
		{
			foreach (GameObject go in objects.ToArray ()) {
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType (go))
					yield return go;
				foreach (Component c in go.comps.ToArray ())
					if (type.IsInstanceOfType (c) && !c.destroyed)
						yield return c;
			}
		}

		// ---- serialised defaults ----

		/// <summary>As Unity's serialiser leaves a new script: null serialised fields (public or
		/// [SerializeField]) become "" for strings, empty arrays and lists, and new [Serializable] objects.</summary>
		internal static void InitSerialized (object target, int depth)
		{
			for (Type t = target.GetType (); t != null && !engineTypes.Contains (t) && t != typeof (object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined (typeof (NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined (typeof (SerializeField), false) || f.GetValue (target) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof (string))
						f.SetValue (target, "");
					else if (ft.IsArray && ft.GetArrayRank () == 1)
						f.SetValue (target, Array.CreateInstance (ft.GetElementType (), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition () == typeof (List<>))
						f.SetValue (target, Activator.CreateInstance (ft));
					else if (depth < 7 && GameClass (ft) && !ft.IsAbstract && ft.GetConstructor (Type.EmptyTypes) != null) {
						object o = Activator.CreateInstance (ft);
						InitSerialized (o, depth + 1);
						f.SetValue (target, o);
					}
				}
		}

		// A [Serializable] class of the game (not an engine Object, not the runtime's own).
		static bool GameClass (Type type)
		{
			return type.IsClass && type.IsDefined (typeof (SerializableAttribute), false) && !typeof (Delegate).IsAssignableFrom (type)
				&& !typeof (Object).IsAssignableFrom (type) && !type.Assembly.GetName ().Name.StartsWith ("System") && type.Assembly != typeof (object).Assembly;
		}

		// ---- Instantiate ----

		static readonly HashSet<Type> engineTypes = new HashSet<Type> { typeof (Object), typeof (Component), typeof (Behaviour), typeof (MonoBehaviour), typeof (Transform) };
		static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>> ();
		static readonly MethodInfo memberwiseClone = typeof (object).GetMethod ("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Copies a GameObject tree (or the tree of a component's object) with its components;
		/// references into the copied tree are pointed at the copies. The copy wakes at once if active.</summary>
		internal static Object Clone (Object original, Vector3 pos, Quaternion rot, bool place)
		{
			if (original == null)
				throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				Object copy = original.ShallowCopy ();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree (src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.m_pos = place ? pos : src.transform.position;
			root.transform.m_rot = place ? rot : src.transform.rotation;
			foreach (object o in map.Values)
				if (o is Component c)
					foreach (FieldInfo f in Fields (c.GetType ()))
						f.SetValue (c, CopyValue (f.GetValue (c), map, 0));
			foreach (object o in map.Values)
				if (o is GameObject go)
					Register (go);
				else
					Register ((Component)o);
			if (root.m_active)
				Propagate (root, true);
			return (Object)map [original];
		}

		static GameObject CopyTree (GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject (src.name, true) { tag = src.tag, layer = src.layer, m_active = src.m_active };
			map [src] = go;
			foreach (Component c in src.comps) {
				Component n = (Component)c.ShallowCopy ();
				n.ResetCopy ();
				go.Attach (n);
				map [c] = n;
			}
			Transform t = go.transform;
			t.m_parent = parent;
			parent?.m_children.Add (t);
			foreach (Transform child in src.transform.m_children)
				CopyTree (child.m_go, t, map);
			return go;
		}

		// The reference fields of a script (not the engine's own), base classes included.
		static List<FieldInfo> Fields (Type type)
		{
			if (fieldCache.TryGetValue (type, out var list))
				return list;
			list = new List<FieldInfo> ();
			for (Type t = type; t != null && !engineTypes.Contains (t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType && f.FieldType != typeof (string))
						list.Add (f);
			fieldCache [type] = list;
			return list;
		}

		// As Unity's serialisation: Objects inside the tree map to their copies, arrays and lists are
		// copied, [Serializable] classes of the game are copied field by field; the rest is shared.
		static object CopyValue (object v, Dictionary<object, object> map, int depth)
		{
			switch (v) {
			case null:
				return null;
			case Object o:
				return map.TryGetValue (o, out object m) ? m : o;
			case Array a when a.Rank == 1:
				Array na = (Array)a.Clone ();
				if (!a.GetType ().GetElementType ().IsValueType)
					for (int i = 0; i < a.Length; i++)
						na.SetValue (CopyValue (a.GetValue (i), map, depth), i);
				return na;
			}
			Type type = v.GetType ();
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (List<>)) {
				IList nl = (IList)Activator.CreateInstance (type);
				foreach (object item in (IList)v)
					nl.Add (CopyValue (item, map, depth));
				return nl;
			}
			if (depth < 8 && GameClass (type)) {
				object copy = memberwiseClone.Invoke (v, null);
				foreach (FieldInfo f in Fields (type))
					f.SetValue (copy, CopyValue (f.GetValue (copy), map, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
