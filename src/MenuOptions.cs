/*
 * Options panel whose Back hides the panel and shows the main object again.
 */
using UnityEngine;

public class MenuOptions : MonoBehaviour
{
	public GameObject main;

	void Back()
	{
		main.SetActive (true);
		gameObject.SetActive (false);
	}
}
