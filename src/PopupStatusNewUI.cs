/*
 * Status popup with three modes: with a close button, without one, or closing by itself after
 * three seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupStatusNewUI : MonoBehaviour
{
	public Text statusText;
	public GameObject closeButton;

	public void Close ()
	{
		gameObject.SetActive (false);
	}

	public void ShowStatus (string text)
	{
		// A new status cancels the auto close of an earlier one.
		StopAllCoroutines ();
		gameObject.SetActive (true);
		statusText.text = text;
		closeButton.SetActive (true);
	}

	public void ShowStatusAutoClose (string text)
	{
		ShowStatus (text);
		closeButton.SetActive (false);
		StartCoroutine (AutoClose ());
	}

	public void ShowStatusWOClose (string text)
	{
		ShowStatus (text);
		closeButton.SetActive (false);
	}

	IEnumerator  AutoClose ()
	{
		// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the popup stays open.
		yield return new WaitForSeconds (3);
		Close ();
	}
}
