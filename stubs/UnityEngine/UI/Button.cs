// Stand-in for the Unity engine's UI Button: onClick keeps listeners; the host presses a button by
// calling onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		UnityEvent click = new UnityEvent ();

		public UnityEvent onClick { get { return click; } }
	}
}
