using UnityEngine;

/// <summary>
/// Achievement progress kept in PlayerPrefs (counts of metres, bacterias, points, challenges and
/// per-achievement steps) and pushed to Google Play or Game Center by SyncAchs.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
	public static AchievementsManager Instance;

	const string METERS = "ach_cnt_meters";
	const string BACTERIAS = "ach_cnt_bacterias";
	const string POINTS = "ach_cnt_points";
	const string CHALLENGES = "ach_cnt_challenges";
	const string STEPS = "ach_steps_";

	// An achievement, the PlayerPrefs count that feeds it and the count that unlocks it.
	class Ach
	{
		public string id;
		public string key;
		public int max;

		public Ach (string id, string key, int max)
		{
			this.id = id;
			this.key = key;
			this.max = max;
		}
	}

	Ach[] achs = {
		new Ach (Constants.ACH_BRONZETRAVELER, METERS, 10000),
		new Ach (Constants.ACH_SILVERTRAVELER, METERS, 50000),
		new Ach (Constants.ACH_GOLDTRAVELER, METERS, 200000),
		new Ach (Constants.ACH_BRONZEGUARDIAN, BACTERIAS, 100),
		new Ach (Constants.ACH_SILVERGUARDIAN, BACTERIAS, 500),
		new Ach (Constants.ACH_GOLDGUARDIAN, BACTERIAS, 2000),
		new Ach (Constants.ACH_GOLD_DIGGER, POINTS, 100000),
		new Ach (Constants.ACH_CHALLENGE_ERA, CHALLENGES, 50),
		new Ach (Constants.ACH_RESPECTED, STEPS + Constants.ACH_RESPECTED, 10),
		new Ach (Constants.ACH_VIP, STEPS + Constants.ACH_VIP, 50),
		// Steps = the highest boss level beaten, one boss per district.
		new Ach (Constants.ACH_HERO_OF_BIG_APPLE, STEPS + Constants.ACH_HERO_OF_BIG_APPLE, Constants.district_prices.Length),
	};

	void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	void Add (string key, int n)
	{
		PlayerPrefs.SetInt (key, PlayerPrefs.GetInt (key, 0) + n);
		PlayerPrefs.Save ();
	}

	public void AddPoints (int n)
	{
		Add (POINTS, n);
	}

	public void AddMeter (int n)
	{
		Add (METERS, n);
	}

	public void AddBacterias (int n)
	{
		Add (BACTERIAS, n);
	}

	public void AddChallenge (int n)
	{
		Add (CHALLENGES, n);
	}

	/// <summary>
	/// One more step of the achievement; with a level, the steps are the highest level given.
	/// </summary>
	public void AddAchievementStep (string id, int level = -1)
	{
		string key = STEPS + id;
		if (level < 0)
			Add (key, 1);
		else if (level > PlayerPrefs.GetInt (key, 0)) {
			PlayerPrefs.SetInt (key, level);
			PlayerPrefs.Save ();
		}
	}

	public void SyncAchs ()
	{
		bool google = PlayerDataManager.Instance.useGooglePlayServices;
		foreach (Ach a in achs) {
			int n = System.Math.Min (PlayerPrefs.GetInt (a.key, 0), a.max);
			if (n <= 0)
				continue;
			if (google)
				GooglePlayCenter.Instance.SetAchivmentStep (a.id, n);
			else
				iOSPlayCenter.Instance.SetAchivmentStep (a.id, n, a.max);
		}
	}
}
