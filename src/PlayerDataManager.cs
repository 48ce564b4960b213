using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Player data shared with the game server, kept across scenes: the ad-print owners and the
/// clicks on their prints, the share link, the level left last and the platform flag.
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
	public static PlayerDataManager Instance;

	// Android build: Google Play services; false uses Game Center.
	public bool useGooglePlayServices = true;
	[HideInInspector]
	public int prev_level;
	[HideInInspector]
	public string share_url = string.Empty;
	// Owners of the prints shown on the run's billboard (loaded from the server).
	public List<AdUserData> adsUserList = new List<AdUserData> ();
	// Clicks that could not be sent yet, kept in PlayerPrefs between sessions.
	public List<AdUserData> localUnsyncedADsData = new List<AdUserData> ();
	// The player's own clicks on prints, not sent yet.
	[HideInInspector]
	public int overallClicks;

	const string UNSYNCED_KEY = "ads_unsynced_clicks";
	int cur_level;

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
			cur_level = Application.loadedLevel;
			ReadLocalClicks ();
		} else {
			Destroy (gameObject);
		}
	}

	void Start ()
	{
		if (Instance == this) {
			StartCoroutine (LoadAdsUsersFromServer ());
		}
	}

	void OnLevelWasLoaded (int level)
	{
		if (Instance != this)
			return;
		prev_level = cur_level;
		cur_level = level;
	}

	/// <summary>
	/// The "data" list of a game-server reply; null when the request failed.
	/// </summary>
	public static IList ServerData (WWW request)
	{
		if (!string.IsNullOrEmpty (request.error))
			return null;
		string text = Util.ClearResponse (request.text);
		if (string.IsNullOrEmpty (text))
			return null;
		IDictionary reply = ANMiniJSON.Json.Deserialize (text) as IDictionary;
		return reply == null ? null : reply ["data"] as IList;
	}

	IEnumerator LoadAdsUsersFromServer ()
	{
		if (!Util.IsInternetConnection ())
			yield break;
		WWW request = new WWW (Constants.SERVER_URL + "getAdsUsers.php");
		yield return request;
		IList data = ServerData (request);
		if (data != null) {
			adsUserList.Clear ();
			foreach (IDictionary d in data) {
				// Clicks count from 0 here: the server is sent what was added since.
				adsUserList.Add (new AdUserData { id = d ["user_fb_id"].ToString (), pic_url = Convert.ToString (d ["pic_url"]) });
			}
		}
		request.Dispose ();
	}

	/// <summary>
	/// Asks the server once for the link added to Facebook posts.
	/// </summary>
	public IEnumerator LoadShareUrlFromServer ()
	{
		if (!string.IsNullOrEmpty (share_url) || !Util.IsInternetConnection ())
			yield break;
		WWW request = new WWW (Constants.SERVER_URL + "getShareUrl.php");
		yield return request;
		IList data = ServerData (request);
		if (data != null) {
			share_url = Convert.ToString (((IDictionary)data [0]) ["url"]);
		}
		request.Dispose ();
	}

	/// <summary>
	/// After a publish: the clicks the server got are dropped (with the stored ones of the same
	/// owner, which were sent along), the others move to the stored list.
	/// </summary>
	public void SetLocalClickResults ()
	{
		foreach (AdUserData user in adsUserList) {
			if (user.synced) {
				localUnsyncedADsData.RemoveAll (l => l.id == user.id);
			} else if (user.clicks > 0) {
				AdUserData local = localUnsyncedADsData.Find (l => l.id == user.id);
				if (local == null) {
					local = new AdUserData { id = user.id };
					localUnsyncedADsData.Add (local);
				}
				local.clicks += user.clicks;
			}
			user.clicks = 0;
			user.synced = false;
		}
		SaveLocalClicks ();
	}

	// Stored as "id:clicks;id:clicks".
	void ReadLocalClicks ()
	{
		foreach (string entry in PlayerPrefs.GetString (UNSYNCED_KEY).Split (';')) {
			string[] parts = entry.Split (':');
			if (parts.Length == 2) {
				localUnsyncedADsData.Add (new AdUserData { id = parts [0], clicks = int.Parse (parts [1]) });
			}
		}
	}

	void SaveLocalClicks ()
	{
		List<string> entries = new List<string> ();
		foreach (AdUserData d in localUnsyncedADsData) {
			entries.Add (d.id + ":" + d.clicks);
		}
		PlayerPrefs.SetString (UNSYNCED_KEY, string.Join (";", entries.ToArray ()));
		PlayerPrefs.Save ();
	}
}
