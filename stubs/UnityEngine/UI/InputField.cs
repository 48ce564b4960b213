// Stand-in for the Unity engine's UI InputField: the host types into it; its text shows in its
// textComponent.
namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		public Text textComponent;

		public string text { get { return textComponent.text; } set { textComponent.text = value; } }
	}
}
