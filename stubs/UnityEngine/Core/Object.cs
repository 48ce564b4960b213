// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object and asset, with
// Unity's null semantics (a destroyed object == null), Instantiate, Destroy and the finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool destroyed;

		public virtual string name { get => m_name; set => m_name = value; }

		static bool Dead (Object o) => (object)o == null || o.destroyed;

		public static implicit operator bool (Object exists) => !Dead (exists);

		public static bool operator == (Object x, Object y)
		{
			bool dx = Dead (x), dy = Dead (y);
			if (dx || dy)
				return dx && dy;
			return ReferenceEquals (x, y);
		}

		public static bool operator != (Object x, Object y) => !(x == y);

		public override bool Equals (object o) => o is Object u ? this == u : o == null && Dead (this);
		public override int GetHashCode () => base.GetHashCode ();
		public override string ToString () => name + " (" + GetType ().FullName + ")";

		internal Object ShallowCopy () => (Object)MemberwiseClone ();

		/// <summary>Removes the object at the end of the frame, or t seconds (scaled time) later.</summary>
		public static void Destroy (Object obj) => Destroy (obj, 0f);

		public static void Destroy (Object obj, float t)
		{
			if (!Dead (obj))
				Lifecycle.QueueDestroy (obj, t);
		}

		/// <summary>Keeps the object's whole hierarchy (its root) across scene loads.</summary>
		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Dead (go))
				go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Lifecycle.Clone (original, position, rotation, true);
		}

		public static T Instantiate<T> (T original) where T : Object
		{
			return (T)Lifecycle.Clone (original, Vector3.zero, Quaternion.identity, false);
		}

		public static T FindObjectOfType<T> () where T : Object => (T)FindObjectOfType (typeof (T));

		public static Object FindObjectOfType (Type type)
		{
			foreach (Object o in Lifecycle.FindActive (type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			List<T> list = new List<T> ();
			foreach (Object o in Lifecycle.FindActive (typeof (T)))
				list.Add ((T)o);
			return list.ToArray ();
		}
	}
}
