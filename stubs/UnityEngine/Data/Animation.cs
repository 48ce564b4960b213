// Stand-in for the Unity engine's legacy animation: clips, states and the Animation component keep
// what was played; no pose is computed and time does not advance by itself.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length => 1f;
	}

	public sealed class AnimationState
	{
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
	}

	public sealed class Animation : Behaviour
	{
		public AnimationClip clip;
		string current;
		StateTable table;

		// The states live in a holder that knows its component, so a clone made by Instantiate
		// (which copies fields) gets its own states on first use.
		sealed class StateTable
		{
			public object owner;
			public Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		}

		Dictionary<string, AnimationState> States ()
		{
			if (table == null || !ReferenceEquals (table.owner, this)) {
				StateTable t = new StateTable { owner = this };
				if (table != null)
					foreach (KeyValuePair<string, AnimationState> p in table.states)
						t.states[p.Key] = new AnimationState { clip = p.Value.clip, time = p.Value.time, speed = p.Value.speed };
				table = t;
			}
			return table.states;
		}

		// A state for any name asked; a name never added gets a clip of that name.
		public AnimationState this[string name]
		{
			get {
				Dictionary<string, AnimationState> states = States ();
				AnimationState s;
				if (!states.TryGetValue (name, out s)) {
					AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
					states[name] = s = new AnimationState { clip = c };
				}
				return s;
			}
		}

		public bool isPlaying { get { return current != null; } }

		public bool Play ()
		{
			return clip != null && Play (clip.name);
		}

		public bool Play (string animation)
		{
			this[animation].time = 0f;
			current = animation;
			return true;
		}

		public void CrossFade (string animation) { Play (animation); }
		public void CrossFade (string animation, float fadeLength) { Play (animation); }

		public void Rewind (string name) { this[name].time = 0f; }

		// Applies the current state's pose: nothing to do here.
		public void Sample () { }

		public void Stop () { current = null; }

		public void Stop (string name)
		{
			if (current == name)
				current = null;
		}
	}
}
