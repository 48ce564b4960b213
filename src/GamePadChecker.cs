using UnityEngine;

/// <summary>
/// Tells whether a game pad is connected (any joystick with a name).
/// </summary>
public class GamePadChecker : MonoBehaviour
{
	public static GamePadChecker Instance;

	public bool isConnected;

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	void Update ()
	{
		bool found = false;
		string[] names = Input.GetJoystickNames ();
		for (int i = 0; i < names.Length; i++) {
			if (!string.IsNullOrEmpty (names [i])) {
				found = true;
				break;
			}
		}
		isConnected = found;
	}
}
