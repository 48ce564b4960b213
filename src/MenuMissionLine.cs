/*
 * Fills one mission row from MissionManager state and handles the row's Collect and Skip buttons.
 * Every change goes back through the parent MenuMission's Setup, so the whole panel is redrawn.
 * Setup picks one child group by mission state. State 1 shows the in-progress group with a
 * progress bar and skip price. State 2 shows the finished group and, when the game is not paused,
 * the collect button.
 */
using UnityEngine;

public class MenuMissionLine : MonoBehaviour
{
	Transform comp;
	Transform uncomp;
	Transform collect;
	MissionManager ms;
	/// <summary>
	/// Mission id from the last Setup; Collect and Skip act on it.
	/// </summary>
	int id;

	public void Setup(int mission_id)
	{
		if (mission_id == -1)
		{
			// -1 means this slot has no mission, so the row hides itself.
			gameObject.SetActive (false);
			return;
		}
		TextManager tm = TextManager.Instance;
		id = mission_id;
		ms = MissionManager.Instance;
		comp = transform.FindChild ("comp");
		uncomp = transform.FindChild ("uncomp");
		collect = transform.FindChild ("collect");
		// All three groups are hidden first, so only the group chosen by the state below stays
		// visible.
		comp.gameObject.SetActive (false);
		uncomp.gameObject.SetActive (false);
		collect.gameObject.SetActive (false);
		switch (ms.getMissionState(mission_id)) {
		case 1:
			uncomp.gameObject.SetActive (true);
			uncomp.FindChild ("text").GetComponent<TextMesh>().text = ms.getMissionText (mission_id);
			uncomp.FindChild("status").GetComponent<TextMesh>().text = tm.FormatNum(ms.getMissionCnt(mission_id), null, null) + " / "+ tm.FormatNum(ms.getMissionTarget(mission_id), null, null);

			//update slider
			Vector3 scale = Vector3.one;
			// The bar is 1.6 wide at full progress: 30 of 60 done gives 1.6 * 0.5 = 0.8. The float
			// cast keeps the ratio from being an integer division.
			scale.x = 1.6f * ((float)ms.getMissionCnt(mission_id) / ms.getMissionTarget(mission_id));
			scale.y = 1.48f;
			uncomp.FindChild ("mission_ok_slider").localScale = scale;
			uncomp.FindChild ("btn_skip").FindChild ("text").GetComponent<TextMesh> ().text = ms.getMissionSkipPrice (mission_id).ToString ();
			// Purchase buttons appear only while time runs; a timeScale of 0 means the game is
			// paused.
			if (Time.timeScale>0f) {
				uncomp.FindChild ("btn_skip").gameObject.SetActive (Time.timeScale > 0f);
			} else {
				uncomp.FindChild ("btn_skip").gameObject.SetActive (false);
			}
			break;
		case 2:
			comp.FindChild ("text").GetComponent<TextMesh>().text = ms.getMissionText (mission_id);
			comp.FindChild("status").GetComponent<TextMesh>().text = tm.FormatNum(ms.getMissionCnt(mission_id), null, null) + " / "+ tm.FormatNum(ms.getMissionTarget(mission_id), null, null);
			comp.gameObject.SetActive (true);
			if (Time.timeScale>0f) {
				collect.gameObject.SetActive (true);
				collect.FindChild ("text").GetComponent<TextMesh> ().text = tm.FormatNum (ms.getMissionCollectGems (mission_id), null, null);
			}
			break;
		default:
			Debug.Log ("ERROR: INVALID MISSION STATE");
			break;
		}
	}

	void Collect()
	{
		// The gem count is read before CollectMission runs. Setup runs again afterwards so the row
		// shows the new state.
		transform.parent.GetComponent<MenuMission> ().Setup ();
		transform.parent.GetComponent<MenuMission> ().CollectReward (ms.getMissionCollectGems(id));
		ms.CollectMission (id);
		transform.parent.GetComponent<MenuMission> ().Setup ();
	}

	void Skip()
	{
		// ModCoins gets a negative amount. A false result is taken as too few coins and leads to
		// the buy-gold prompt.
		if (ShopManager.ModCoins (-ms.getMissionSkipPrice (id)))
		{
			ms.SkipMission (id);
			transform.parent.GetComponent<MenuMission> ().Setup ();
		}
		else
		{
            // Scenes above index 1 use the result screen's prompt; the others use the missions
            // menu's prompt.
            if (Application.loadedLevel > 1)
                MenuResult.Instance.NeedGold();
            else
                MenuMenuMission.Instance.NeedGold();
		}
	}
}
