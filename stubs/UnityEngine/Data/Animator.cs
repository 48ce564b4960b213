// Stand-in for the Unity engine's Animator (Mecanim): keeps the state played and the parameters set.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;
		// Stand-in only: the state last given to Play or CrossFade.
		public string currentState;
		ParamTable table;

		// The parameters live in a holder that knows its component, so a clone made by Instantiate
		// (which copies fields) takes its own copy on first use.
		sealed class ParamTable
		{
			public object owner;
			public Dictionary<string, object> values = new Dictionary<string, object> ();
		}

		Dictionary<string, object> Params ()
		{
			if (table == null || !ReferenceEquals (table.owner, this)) {
				ParamTable t = new ParamTable { owner = this };
				if (table != null)
					t.values = new Dictionary<string, object> (table.values);
				table = t;
			}
			return table.values;
		}

		public void Play (string stateName) { currentState = stateName; }
		public void CrossFade (string stateName, float transitionDuration) { currentState = stateName; }

		public void SetTrigger (string name) { Params ()[name] = true; }
		public void SetBool (string name, bool value) { Params ()[name] = value; }
		public void SetInteger (string name, int value) { Params ()[name] = value; }
		public void SetFloat (string name, float value) { Params ()[name] = value; }

		public bool GetBool (string name) { object v; return Params ().TryGetValue (name, out v) && v is bool b && b; }
		public int GetInteger (string name) { object v; return Params ().TryGetValue (name, out v) && v is int i ? i : 0; }
		public float GetFloat (string name) { object v; return Params ().TryGetValue (name, out v) && v is float f ? f : 0f; }
	}
}
