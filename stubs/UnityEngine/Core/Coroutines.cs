// Stand-in for the Unity engine: the coroutine yield types (Coroutine, WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation) and the scheduler that the frame loop runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation
	{
		internal bool isDone;

		internal static AsyncOperation Done () => new AsyncOperation { isDone = true };
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal object wait;
		internal int resumeFrame;
		internal double resumeTime = -1;

		internal void Stop ()
		{
			done = true;
			owner.routines.Remove (this);
		}
	}

	// The scheduler: every running coroutine, resumed by the frame loop.
	internal static class Coroutines
	{
		static List<Coroutine> all = new List<Coroutine> ();
		static bool inEndOfFrame;

		internal static void Clear () => all.Clear ();

		internal static Coroutine Start (MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			owner.routines.Add (co);
			all.Add (co);
			Step (co);
			return co;
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Step (Coroutine co)
		{
			while (!co.done) {
				bool more;
				try {
					more = co.routine.MoveNext ();
				} catch (Exception e) {
					Debug.LogException (e);
					more = false;
				}
				if (!more || co.done) {
					co.Stop ();
					return;
				}
				object y = co.routine.Current;
				co.wait = null;
				co.endOfFrame = false;
				co.resumeTime = -1;
				co.resumeFrame = Time.frameCount + 1;
				if (y is WaitForEndOfFrame) {
					co.endOfFrame = true;
					co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				} else if (y is WaitForSeconds w) {
					co.resumeTime = Time.s_time + w.seconds;
				} else if (y is AsyncOperation) {
					co.wait = y;
				} else if (y is IEnumerator nested) {
					// A nested routine runs as its own coroutine; this one waits for its end.
					Coroutine child = co.owner.StartCoroutine (nested);
					if (child == null || child.done)
						continue;
					co.wait = child;
					co.resumeFrame = Time.frameCount;
				} else if (y is Coroutine other) {
					if (other.done)
						continue;
					co.wait = other;
					co.resumeFrame = Time.frameCount;
				}
				return;
			}
		}

		static bool Ready (Coroutine co)
		{
			if (Time.frameCount < co.resumeFrame || co.endOfFrame != inEndOfFrame)
				return false;
			if (co.resumeTime >= 0 && Time.s_time < co.resumeTime)
				return false;
			switch (co.wait) {
			case Coroutine c: return c.done;
			case AsyncOperation a: return a.isDone;
			}
			return true;
		}

		/// <summary>Resumes the coroutines due in this phase (after Update, or at the end of the frame).</summary>
		internal static void Tick (bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Coroutine co in all.ToArray ()) {
				if (co.done)
					continue;
				GameObject go = co.owner.m_go;
				if (co.owner.destroyed || go == null || !go.activeInHierarchy)
					co.Stop ();
				else if (Ready (co))
					Step (co);
			}
			all.RemoveAll (c => c.done);
			inEndOfFrame = false;
		}
	}
}
