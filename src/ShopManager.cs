using UnityEngine;

/// <summary>
/// The player's wallet: each Mod* adds a signed amount to a saved balance. A spend beyond the
/// balance changes nothing and returns false.
/// </summary>
public class ShopManager
{
	public static bool ModCoins (int n)
	{
		return Mod ("coins", n);
	}

	public static bool ModGems (int n)
	{
		return Mod ("gems", n);
	}

	public static bool ModHearts (int n)
	{
		return Mod ("hearts", n);
	}

	public static bool ModLucky (int n)
	{
		return Mod ("lucky", n);
	}

	public static int GetGems ()
	{
		PlayerPrefsM.Sync ();
		return PlayerPrefsM.gems;
	}

	static bool Mod (string key, int n)
	{
		// Reads the saved value, not the cache, so a change made outside PlayerPrefsM counts too.
		int balance = PlayerPrefs.GetInt (key);
		if (balance + n < 0)
			return false;
		PlayerPrefsM.setInt (key, balance + n);
		return true;
	}
}
