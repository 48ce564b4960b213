using UnityEngine;
using System.Collections;

/// <summary>
/// Coroutine helpers.
/// </summary>
public static class CoroutineUtil
{
	// Waits in real (unscaled) time, so it also ends while Time.timeScale is 0.
	public static IEnumerator WaitForRealSeconds (float time)
	{
		float end = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}
}
