// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (the scripts' base class;
// its messages are found by reflection and called by the frame loop in EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		internal bool awoken, started;

		public GameObject gameObject => m_go;
		public Transform transform => m_go?.transform;
		public override string name { get => m_go != null ? m_go.name : base.name; set { if (m_go != null) m_go.name = value; else base.name = value; } }

		public T GetComponent<T> () => m_go.GetComponent<T> ();
		public T GetComponentInChildren<T> () => m_go.GetComponentInChildren<T> ();
		public T[] GetComponentsInChildren<T> () => m_go.GetComponentsInChildren<T> ();
		public bool CompareTag (string tag) => m_go.CompareTag (tag);
		public void SendMessage (string methodName) => m_go.SendMessage (methodName);
		public void SendMessage (string methodName, object value) => m_go.SendMessage (methodName, value);

		// Clears the per-instance engine state of a fresh copy (Instantiate).
		internal virtual void ResetCopy ()
		{
			awoken = started = destroyed = false;
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		/// <summary>Enabling or disabling a live script sends OnEnable / OnDisable (as Unity).</summary>
		public bool enabled {
			get => m_enabled;
			set {
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (this is MonoBehaviour mb && awoken && !destroyed && m_go != null && m_go.activeInHierarchy) {
					Lifecycle.Message (mb, value ? "OnEnable" : "OnDisable");
					if (value)
						Lifecycle.QueueStart (mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> routines = new List<Coroutine> ();

		/// <summary>Runs the routine up to its first yield now; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException ("StartCoroutine: routine is null");
			if (destroyed || m_go == null || !m_go.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start (this, routine);
		}

		public void StopAllCoroutines ()
		{
			foreach (Coroutine c in routines.ToArray ())
				c.Stop ();
			routines.Clear ();
		}

		internal override void ResetCopy ()
		{
			base.ResetCopy ();
			routines = new List<Coroutine> ();
		}
	}
}
