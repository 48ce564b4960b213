/*
 * Drives the missions menu panel. It shows the player's rank and star progress from
 * MissionManager, fills up to three mission rows, and raises a reward popup when gems are
 * collected or the rank changes. Setup runs on Start and on each OnEnable, and the rows call it
 * again after a collect or a skip. Update compares the manager's current rank with prev_rank every
 * frame while no reward popup is showing.
 */
using UnityEngine;

public class MenuMission : MonoBehaviour
{
	private MissionManager ms;
	public GameObject[] stars;
	public TextMesh[] rank_texts;
	public TextMesh rankname;
	public TextMesh rankname_s;
	public MenuReward reward;
	/// <summary>
	/// Rank at the time the last rank reward was shown. Update compares the current rank against it
	/// to detect a rank-up.
	/// </summary>
	int prev_rank;

	void Back()
	{
		gameObject.SetActive (false);
		transform.parent.FindChild ("main_menu").gameObject.SetActive (true);
	}

	public void Start()
	{
		ms = MissionManager.Instance;
		prev_rank = ms.getCurrentRank ();
		Setup ();
		if (Player.Instance != null)
		{
			// While a game is running (a Player exists), the HUD's reward popup is used instead of
			// the one assigned in the inspector.
			reward = Hud.Instance.menu_reward;
		}
	}

	public void Setup()
	{
		ms = MissionManager.Instance;
		if (null == ms)
		{
			return;
		}
		int collectedStarsCnt = ms.getCollectedStars ();

		for (int i = 0; i < rank_texts.Length; i++)
		{
			// Every three collected stars make one rank, shown one-based: 7 stars gives 7/3+1 = 3.
			rank_texts [i].text = "" + ((collectedStarsCnt / 3) + 1);
		}

		string characterName = PlayerPrefs.GetString ("character");

		for (int i = 0; i < 3; i++)
		{
			// The lit stars are the remainder toward the next rank: 7 stars lights star 0 only,
			// since 7%3 = 1.
			stars[i].SetActive((collectedStarsCnt % 3) > i);
		}

		rankname.text = PlayerPrefs.GetString (characterName + "_name");
		rankname_s.text = rankname.text;

		// Names longer than two characters use the smaller size on both the text and its shadow
		// copy.
		if (rankname.text.Length > 2)
		{
            rankname.characterSize = 0.08f;
			rankname_s.characterSize = 0.08f;
		}
		else
		{
			rankname.characterSize = 0.1f;
			rankname_s.characterSize = 0.1f;
		}
		for (int i = 0; i < 3; i++)
		{
			Transform mission = transform.FindChild ("mission_" + (i + 1));

			if (null != mission)
			{
				// GetMissionLine(i) may return -1, which makes the row hide itself.
				mission.GetComponent<MenuMissionLine>().Setup (ms.GetMissionLine (i));
			}
		}
		ms.SendMessage ("SyncBack");
	}

	public void CollectReward(int gcnt)
	{
		reward.gameObject.SetActive (true);
		// In scene 0 the popup is also given this panel's object.
		if (Application.loadedLevel == 0)
			reward.Show (MenuReward.TYPE.GEM, gcnt, gameObject);
		else
			reward.Show (MenuReward.TYPE.GEM, gcnt);
	}

	void Update()
	{
		// Waits while a reward popup is open, so a rank-up is shown only after that popup closes.
		if (reward.gameObject.activeInHierarchy) {
			return;
		}
		int cur_rank = ms.getCurrentRank ();
		if(prev_rank!=cur_rank)
		{
			reward.gameObject.SetActive (true);
			if (Application.loadedLevel == 0)
				reward.Show (MenuReward.TYPE.RANK, cur_rank, gameObject);
			else
				reward.Show (MenuReward.TYPE.RANK, cur_rank);
			prev_rank = cur_rank;

			//TRACK RANK
			if ( null != UnityAnalyticsIntegration.Instance )
			{
				UnityAnalyticsIntegration.Instance.TrackRank(cur_rank);
			}
		}
	}

    void OnEnable()
    {
		Setup ();
    }
}
