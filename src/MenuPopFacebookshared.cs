/*
 * Popup that hides itself when Back is pressed.
 */
using UnityEngine;

public class MenuPopFacebookshared : MonoBehaviour
{
	void Back()
	{
		gameObject.SetActive (false);
	}
}
