using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// World time that the device clock cannot change: the game server's time plus the real time
/// passed since it answered. Now() is DateTime.MinValue until the server has answered.
/// </summary>
public class UnbiasedTime : MonoBehaviour
{
	public static UnbiasedTime Instance;

	// Seconds between tries while the server does not answer.
	public float retryDelay = 10f;

	DateTime serverTime = DateTime.MinValue;
	float syncedAt;

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	void Start ()
	{
		if (Instance == this) {
			StartCoroutine (SyncWithServer ());
		}
	}

	IEnumerator SyncWithServer ()
	{
		while (serverTime == DateTime.MinValue) {
			if (Util.IsInternetConnection ()) {
				WWW request = new WWW (Constants.SERVER_URL + "getServerTime.php");
				yield return request;
				IList data = PlayerDataManager.ServerData (request);
				if (data != null) {
					long sec = Convert.ToInt64 (((IDictionary)data [0]) ["time"]);
					serverTime = DateTimeOffset.FromUnixTimeSeconds (sec).LocalDateTime;
					syncedAt = Time.realtimeSinceStartup;
				}
				request.Dispose ();
			}
			if (serverTime == DateTime.MinValue) {
				yield return new WaitForSeconds (retryDelay);
			}
		}
	}

	public DateTime Now ()
	{
		if (serverTime == DateTime.MinValue)
			return DateTime.MinValue;
		return serverTime.AddSeconds (Time.realtimeSinceStartup - syncedAt);
	}
}
