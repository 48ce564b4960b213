/*
 * Caches sixteen integer settings from PlayerPrefs in static fields, so other classes can read
 * them without going to storage. getInt looks a value up by key name. setInt stores a value, saves
 * PlayerPrefs to disk and reloads every field through Sync.
 */
using UnityEngine;

public class PlayerPrefsM : MonoBehaviour {

	/// <summary>
	/// These statics stay 0 until Sync runs. Other classes such as MusicController and
	/// SfxController also assign them directly, so a field can differ from the stored value until
	/// the next Sync.
	/// </summary>
	public static int sound;
	public static int music;
	public static int score;
	public static int removead;
	public static int stop_gamecenter;
	public static int coins;
	public static int gems;
	public static int hearts;
	public static int key;
	public static int lucky;
	public static int shield;
	public static int supershield;
	public static int headstart;
	public static int superheadstart;
	public static int hearttimer;
	public static int is_free_gems;

	public static int getInt(string prefs) {
		if(prefs == "sound") return sound;
		if(prefs == "music") return music;
        if(prefs == "score") return score;
        if(prefs == "removead") return removead;
        if(prefs == "stop_gamecenter") return stop_gamecenter;
        if(prefs == "coins") return coins;
        if(prefs == "gems") return gems;
        if(prefs == "hearts") return hearts;
        if(prefs == "key") return key;
        if(prefs == "lucky") return lucky;
        if(prefs == "shield") return shield;
        if(prefs == "supershield") return supershield;
        if(prefs == "headstart") return headstart;
        if(prefs == "superheadstart") return superheadstart;
        if(prefs == "hearttimer") return hearttimer;
        if(prefs == "is_free_gems") return is_free_gems;
		// Unknown names log an error and read as 0.
		Debug.LogError("invalid preference request: " + prefs);
		return 0;
	}

	public static void setInt(string prefs, int val) {
		PlayerPrefs.SetInt(prefs, val);
		PlayerPrefs.Save();
		// Reloading after Save brings the cache in line with storage, including keys that were set
		// directly through PlayerPrefs elsewhere.
		Sync();
	}

	public static void Sync () {
		// sound and music default to 1 when never stored, and every other key defaults to 0.
		sound = PlayerPrefs.GetInt("sound", 1);
		music = PlayerPrefs.GetInt("music", 1);
		score = PlayerPrefs.GetInt("score");
		removead = PlayerPrefs.GetInt("removead");
		stop_gamecenter = PlayerPrefs.GetInt("stop_gamecenter");
		coins = PlayerPrefs.GetInt("coins");
		gems = PlayerPrefs.GetInt("gems");
		hearts = PlayerPrefs.GetInt("hearts");
		key = PlayerPrefs.GetInt("key");
		lucky = PlayerPrefs.GetInt("lucky");
        shield = PlayerPrefs.GetInt("shield");
        supershield = PlayerPrefs.GetInt("supershield");
        headstart = PlayerPrefs.GetInt("headstart");
        superheadstart = PlayerPrefs.GetInt("superheadstart");
        hearttimer = PlayerPrefs.GetInt("hearttimer");
        is_free_gems = PlayerPrefs.GetInt("is_free_gems");

	}

}
