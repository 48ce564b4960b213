using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Static helpers: connectivity, time, server replies, shuffling and Facebook picture queries.
/// </summary>
public class Util
{
	public static bool IsInternetConnection ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	// Unix time in whole seconds.
	public static int GetTimeSec ()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
	}

	/// <summary>
	/// The JSON object inside a server reply that has other text around it (from the first '{' to
	/// the last '}'); empty when there is none.
	/// </summary>
	public static string ClearResponse (string response)
	{
		if (string.IsNullOrEmpty (response))
			return string.Empty;
		int start = response.IndexOf ('{');
		int end = response.LastIndexOf ('}');
		if (start < 0 || end < start)
			return string.Empty;
		return response.Substring (start, end - start + 1);
	}

	// In-place shuffle (Fisher-Yates).
	public static void ShuffleArray<T> (T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range (0, i + 1);
			T tmp = array [i];
			array [i] = array [j];
			array [j] = tmp;
		}
	}

	/// <summary>
	/// Graph API path of a user's picture, asking for the picture data (url) instead of a redirect.
	/// </summary>
	public static string GetPictureURL (string facebookID, int width, int height)
	{
		return "/" + facebookID + "/picture?width=" + width + "&height=" + height + "&redirect=false";
	}

	// The data.url of a picture query's reply.
	public static string DeserializePictureURLString (string response)
	{
		Dictionary<string, object> reply = (Dictionary<string, object>)Json.Deserialize (response);
		Dictionary<string, object> picture = (Dictionary<string, object>)reply ["data"];
		return (string)picture ["url"];
	}
}
