/*
 * Parses a Graph reply with MiniJSON into four string fields. Text that is not a JSON object
 * leaves all four empty, and Read turns a missing or null key into an empty string and any other
 * value into its ToString.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// The user's data from the Graph /me reply; missing fields stay empty.
/// </summary>
public class FacebookUserInfo
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string first_name = string.Empty;
	public string last_name = string.Empty;

	public FacebookUserInfo (string rawResult)
	{
		Dictionary<string, object> data = Json.Deserialize (rawResult) as Dictionary<string, object>;
		if (data == null)
			return;
		id = Read (data, "id");
		name = Read (data, "name");
		first_name = Read (data, "first_name");
		last_name = Read (data, "last_name");
	}

	static string Read (Dictionary<string, object> data, string key)
	{
		object val;
		if (data.TryGetValue (key, out val) && val != null)
			return val.ToString ();
		return string.Empty;
	}
}
