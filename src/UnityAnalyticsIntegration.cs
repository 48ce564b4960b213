/*
 * Keeps one instance alive across scenes and turns each Track call into one Analytics.CustomEvent.
 * Each Track method passes its arguments to Send as alternating keys and values.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Sends the game's analytics events, one custom event per Track call.
/// </summary>
public class UnityAnalyticsIntegration : MonoBehaviour
{
	public static UnityAnalyticsIntegration Instance;

	void Awake ()
	{
		// The first instance is kept and survives scene loads; any later copy, for example from a
		// boot scene loaded again, destroys its own GameObject.
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	// item: "coins" or "hearts".
	public void TrackPurchase (string item, int amount)
	{
		Send ("purchase", "item", item, "amount", amount);
	}

	public void TrackFeaturesBuy (string feature, int price)
	{
		Send ("feature_buy", "feature", feature, "price", price);
	}

	public void TrackPowerUpBuy (string powerup)
	{
		Send ("powerup_buy", "powerup", powerup);
	}

	public void TrackTutorial (bool skipped)
	{
		Send ("tutorial_complete", "skipped", skipped);
	}

	public void TrackRank (int rank)
	{
		Send ("rank", "rank", rank);
	}

	public void TrackDefeatBoss (int level)
	{
		Send ("defeat_boss", "level", level);
	}

	public void TrackCompleteDistrict (int level)
	{
		Send ("complete_district", "level", level);
	}

	// Pairs of key and value.
	static void Send (string name, params object[] pairs)
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		// Pairs are read two at a time, so a trailing key without a value is dropped, a repeated
		// key keeps its last value, and a key that is not a string throws InvalidCastException.
		for (int i = 0; i + 1 < pairs.Length; i += 2) {
			data [(string)pairs [i]] = pairs [i + 1];
		}
		Analytics.CustomEvent (name, data);
	}
}
