/*
 * Best-score record popup. Start fills the score, distance and final score texts from Player and
 * MenuResult. FacebookShare posts a screenshot with the score through FacebookManager.
 * ImageSharedSuccess and ImageSharedError handle the two outcomes of a share; each clears the
 * share parameter and is_sharing so a new share can start.
 */
using UnityEngine;

public class MenuRecord:MonoBehaviour
{
    public GameObject btn_share;
    public MenuResult menu_result;
	public GameObject pop_facebookshared;
	public GameObject pop_conn;
	public PopupStatus popupStatus;
	bool try_to_share = false;
	/// <summary>
	/// Set while a share is in progress so a second tap cannot start another share.
	/// </summary>
	bool is_sharing = false;
	TextMesh param_finalscore;

	void Close()
	{
		// The popup cannot be closed while the connection popup is shown.
		if (pop_conn.activeInHierarchy)
		{
			return;
		}
		gameObject.SetActive (false);
	}

	void ImageSharedSuccess()
	{
		FacebookManager.Instance.param = string.Empty;
        is_sharing = false;
		// After a successful share, the share button stays hidden and a confirmation popup
		// appears.
		btn_share.SetActive (false);
		pop_conn.SetActive (false);
		pop_facebookshared.SetActive (true);
		gameObject.SetActive (false);
	}

	void ImageSharedError(string text)
	{
		FacebookManager.Instance.param = string.Empty;
        is_sharing = false;
		btn_share.SetActive (true);
		pop_conn.SetActive (false);
		// An empty error text falls back to the localized generic share error.
		if (string.IsNullOrEmpty (text))
		{
			popupStatus.ShowStatus (TextManager.Instance.GetLoc ("@fb_share_error"));
		}
		else
		{
			popupStatus.ShowStatus (text);
		}
	}
    
    void FacebookShare()
    {
		if (Util.IsInternetConnection ()) {
			if (null != FacebookManager.Instance && !is_sharing) {
				is_sharing = true;
				// Puts the manager into best-score sharing mode before ShareScreen runs. The post
				// text takes the final score and the localized district name.
				FacebookManager.login_failed = true;
				FacebookManager.Instance.next_action = string.Empty;
				//enable sharing mode best
				FacebookManager.Instance.param = "best";
				FacebookManager.Instance.post_message = string.Format (TextManager.Instance.GetLoc ("@fb_post_text_best_score"), param_finalscore.text, TextManager.Instance.GetLoc ("@district_" + Player.Instance.CurrentLvl));
				FacebookManager.Instance.ShareScreen ();
			} else {
				popupStatus.ShowStatus (TextManager.Instance.GetLoc ("@fb_share_error"));
			}
		} 
		else 
		{
			popupStatus.gameObject.SetActive (true);
			popupStatus.ShowStatus (TextManager.Instance.GetLoc ("@no_internet"));
		}
        
    }

    void Start()
    {
        TextManager tm = TextManager.Instance;
        Player player = Player.Instance;
		TextMesh param_score = transform.FindChild ("param_score").GetComponent<TextMesh> ();
		TextMesh param_distance = transform.FindChild ("param_distance").GetComponent<TextMesh> ();
		param_finalscore = transform.FindChild ("param_final_score").GetComponent<TextMesh>();
		// The shadow text is the first child of the final score text and mirrors its value.
		TextMesh text_shadow = param_finalscore.transform.GetChild(0).GetComponent<TextMesh>();

        // Each bonus counts as ten points: a score of 500 with 3 bonuses shows 530.
        param_score.text = tm.FormatNum(player.score + player.bonus * 10);
        param_distance.text = tm.FormatNum(menu_result.alldistance, " m");
		param_finalscore.text = tm.FormatNum(menu_result.allscore);
		text_shadow.text = param_finalscore.text;
		is_sharing = false;
        tm.Localize(transform);
    }
}
