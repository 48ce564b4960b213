// Stand-in for the Unity engine's UnityEngine.Events: a UnityEvent keeps its persistent calls and
// listeners and calls them on Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	// Serializable as in Unity, so Instantiate gives a copy its own event (with the listeners so far),
	// its persistent calls pointed at the copied targets.
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<UnityAction> listeners = new List<UnityAction> ();
		internal List<PersistentCall> calls = new List<PersistentCall> ();

		public void RemoveAllListeners () { listeners.Clear (); }

		/// <summary>Host: a call the scene holds (the editor's UnityEventTools.AddPersistentListener).</summary>
		public void AddPersistentListener (Object target, string method, object argument = null)
		{
			calls.Add (new PersistentCall { target = target, method = method, argument = argument });
		}
	}

	/// <summary>A target's public method, with one argument or none, called before the listeners.</summary>
	[Serializable]
	internal class PersistentCall
	{
		public Object target;
		public string method;
		public object argument;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { listeners.Add (call); }

		public void Invoke ()
		{
			foreach (PersistentCall c in calls) {
				object[] args = c.argument == null ? new object[0] : new[] { c.argument };
				c.target.GetType ().GetMethod (c.method, Type.GetTypeArray (args)).Invoke (c.target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			// A copy, so a listener may add or remove listeners.
			foreach (UnityAction a in listeners.ToArray ())
				a ();
		}
	}
}
