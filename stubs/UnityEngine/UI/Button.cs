// Stand-in for the Unity engine's UI Selectable and Button: onClick keeps listeners; the host presses
// a button by calling onClick.Invoke().
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent click = new ButtonClickedEvent ();

		public ButtonClickedEvent onClick { get { return click; } set { click = value; } }
	}
}
