// Stand-in for the Unity engine: the inspector and editor attributes the scripts carry (no effect here).
using System;

namespace UnityEngine
{
	public sealed class HideInInspector : Attribute { }

	public sealed class SerializeField : Attribute { }

	public sealed class ExecuteInEditMode : Attribute { }

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName) { }
	}
}
