// Stand-in for the Unity engine's UnityEngine.Events: a UnityEvent keeps its listeners and calls them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	// Serializable as in Unity, so Instantiate gives a copy its own event (with the listeners so far).
	[Serializable]
	public abstract class UnityEventBase
	{
		protected List<UnityAction> listeners = new List<UnityAction> ();

		public void RemoveAllListeners () { listeners.Clear (); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void RemoveListener (UnityAction call) { listeners.Remove (call); }

		public void Invoke ()
		{
			// A copy, so a listener may add or remove listeners.
			foreach (UnityAction a in listeners.ToArray ())
				a ();
		}
	}
}
