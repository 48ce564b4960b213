using System.IO;
using UnityEngine;

/// <summary>Starts each test from a clean world: its own prefs file, the server stand-in reset.</summary>
public static class TestWorld
{
	public static readonly string Prefs = Path.Combine (Path.GetTempPath (), "runner-tests-prefs-" + System.Environment.ProcessId + ".txt");

	/// <summary>Boots the game with the given prefs already stored; the menu is loaded after it.</summary>
	public static void Boot (params (string key, int value)[] prefs)
	{
		EngineHost.Reset ();
		Stubs.Server.GameServer.Reset ();
		UnityEngine.Advertisements.Advertisement.Reset ();
		Facebook.Unity.FB.Reset ();
		GooglePlayConnection.Reset ();
		GooglePlayManager.Reset ();
		GameCenterManager.Reset ();
		AdmobGameManager.needpop = false;
		PlayerPrefs.path = Prefs;
		PlayerPrefs.DeleteAll ();
		foreach (var p in prefs)
			PlayerPrefs.SetInt (p.key, p.value);
		PlayerPrefs.Save ();
		Host.Start (Prefs, false);
	}

	public static T Find<T> (string path) where T : Component
	{
		return Host.Find (path).GetComponent<T> ();
	}
}
