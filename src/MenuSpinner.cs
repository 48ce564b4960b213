/*
 * Runs a lucky wheel with a free spin per calendar day outside a run, spins bought for one gem,
 * and prizes taken from a stored queue rather than from the wheel's motion. Start loads a stored
 * 100-entry queue of segment indices, or builds one and passes it through Util.ShuffleArray. For
 * each spin, CalculateWonPos takes the next entry, and Update slows the wheel until it stops on
 * that segment, then shows the prize or the lose menu. Free spin timing compares UnbiasedTime with
 * the last free spin date saved in PlayerPrefs, and Update keeps the free and buy buttons in step
 * after a spin.
 */
using UnityEngine;
using System;

public class MenuSpinner : MonoBehaviour {
	
	public AudioClip sfx_spin;
	public AudioClip sfx_loose;
	public MenuPopupBuy popbuy;
	public MenuReward reward;
	public GameObject main;
	public GameObject wheel;
	public GameObject btn_free;
	public GameObject btn_buy;
	public MenuShop shop;
	public GameObject loose_menu;
	public PopupStatus popup_status;
	
	private bool freespin;
	/// <summary>
	/// Set once the slowing wheel first reaches won_pos. From then on, pos_counter counts down
	/// segment changes.
	/// </summary>
	private bool catched_won_pos;
	private bool is_bought_spin;
	/// <summary>
	/// True after the first spin of this opening. OnEnable resets it, and only that first spin
	/// saves spin_dt.
	/// </summary>
	private bool was_free_spin = false;
	private float spintimer;
	private float spinmod;
	/// <summary>
	/// Countdown that starts at 20 for each spin and loses 1.5 on each segment change after won_pos
	/// is reached.
	/// </summary>
	private float pos_counter;
	private MissionManager ms;
	/// <summary>
	/// Total rotation in degrees added by all spins; the segment under the pointer is derived from
	/// it.
	/// </summary>
	private float spinpos;
	private int won_pos;
	/// <summary>
	/// Random offset of 10 to 24 degrees, subtracted before the wheel is split into 30-degree
	/// segments.
	/// </summary>
	private int random_won_angle;
	private int prev_pos = -1;
	private int last_won_idx;
	/// <summary>
	/// Segment indices 0 to 11, read in order starting from last_won_idx + 1 and stored as a
	/// comma-separated string.
	/// </summary>
	private int[] queued_won_rewards;
	DateTime spin_dt = DateTime.MinValue;
	DateTime world_time = DateTime.MinValue;
	
	
	/// <summary>
	/// Weights for the 12 segments, in the same order as the prize switch in Update. They add up to
	/// 1.
	/// </summary>
	private float[] probabilities =
	{
		0.03f,
		0.1f,
		0.1f,
		0.1f,
		0.03f,
		0.1f,

		0.04f,
		0.1f,
		0.1f,
		0.1f,
		0.1f,
		0.1f
	};
	
	void LooseClose()
	{
		loose_menu.SetActive(false);
	}
	
	void LooseRespin()
	{
		loose_menu.SetActive(false);
		SpinBuy(); 
	}
	
	void Back ()
	{
		// Ignored while the wheel turns or the lose menu is open. During a run, closing returns
		// control to the game and clears the main references that pointed the shop and gem popup
		// back here.
		if (spintimer > 0 || loose_menu.activeInHierarchy) return;
		
		if (null != main)
		{
			main.SetActive(true);
		}
		
		if (null != Player.Instance)
		{
			Player.Instance.menumode = false;
			ChallengeManager.Instance.SetupCurrentChallenge();
			shop.main = null;
			popbuy.main = null;
			popbuy.gameObject.SetActive(false);
		}
		
		gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		spin_dt = DateTime.MinValue;
		string str_spin_dt = PlayerPrefs.GetString("spin_dt");
		
		if(!string.IsNullOrEmpty(str_spin_dt))
		{
			spin_dt = DateTime.Parse(str_spin_dt);
			// Setting the time to 00:00:01 turns the check into a calendar-day one. A spin at
			// 23:00 is stored as that day's 00:00:01, so at 00:00:02 the next day the difference
			// is one day and a free spin is offered.
			spin_dt = new DateTime(spin_dt.Year, spin_dt.Month, spin_dt.Day, 0, 0, 1, DateTimeKind.Local);
		}
		
		world_time = DateTime.MinValue; 
		
		is_bought_spin = false;
		was_free_spin = false;
		shop.main = gameObject;
		freespin = true;
		
		if (Player.Instance != null)
		{
			// During a run, the free spin is offered without a time check and the buttons keep
			// their current state.
			freespin = true;
		}
		else
		{
			if (Util.IsInternetConnection())
			{
				world_time = UnbiasedTime.Instance.Now();

				// DateTime.MinValue means no server time yet. freespin then stays true here, and
				// SpinFree checks the time again.
				if (world_time != DateTime.MinValue)
				{
					freespin = (world_time.Subtract(spin_dt).Days > 0);
				}

				btn_free.SetActive(freespin);
				btn_buy.SetActive(!freespin);
			}
			else
			{
				// Offline, only the free button is shown, and pressing it reaches the connection
				// check in SpinFree.
				btn_buy.SetActive(false);
				btn_free.SetActive(true);
			}
		}
		
		loose_menu.SetActive(false);
	}
	
	void SpinFree()
	{
		if (spintimer > 0 || loose_menu.activeInHierarchy) return;
		
		// During a run, the first spin of an opening counts as bought, which skips the day check
		// below.
		if (null != Player.Instance && !was_free_spin)
		{
			is_bought_spin = true;
		}
		
		if(!is_bought_spin && world_time == DateTime.MinValue) {
			
			if (!Util.IsInternetConnection())
			{
				popup_status.ShowStatus(TextManager.Instance.GetLoc("@no_internet_lucky_spin"));
				freespin = false;
				return;
			}
			
			// The connection came back after the wheel opened, so the last spin's day is checked now.
			world_time = UnbiasedTime.Instance.Now();
			if (world_time == DateTime.MinValue)
			{
				popup_status.ShowStatus(TextManager.Instance.GetLoc("@time_is_syncing_with_server"));
				return;
			}
			freespin = (world_time.Subtract(spin_dt).Days > 0);
			btn_free.SetActive(freespin);
			btn_buy.SetActive(!freespin);
			if (!freespin) return;
		}
		
		// Only the first spin of an opening writes the free spin date to PlayerPrefs; later bought
		// spins don't move it.
		if(!was_free_spin) {
			spin_dt = UnbiasedTime.Instance.Now();
			PlayerPrefs.SetString("spin_dt", spin_dt.ToString());
			PlayerPrefs.Save();
		}
		
		was_free_spin = true;
		
		// Setting spin_dt to now makes world_time minus spin_dt negative, so Update switches to
		// the buy button after this spin.
		spin_dt = UnbiasedTime.Instance.Now();
		
		random_won_angle = UnityEngine.Random.Range(10, 25);
		CalculateWonPos();
		if (null != sfx_spin)
		{
			GetComponent<AudioSource>().PlayOneShot(sfx_spin);
		}
		ms.AddSpin();
		// A longer timer turns the wheel both longer and faster, because each frame's rotation is
		// proportional to spintimer.
		spintimer = UnityEngine.Random.Range(3.8f, 6.5f);
		spinmod = UnityEngine.Random.Range(0.9f, 1.7f);
	}
	
	void SpinBuy()
	{
		if (spintimer > 0 || loose_menu.activeInHierarchy) return;
		
		// Spends one gem only if ModGems returns true. Otherwise the gem popup opens, pointed back
		// at this wheel.
		if (ShopManager.ModGems(-1))
		{
			if (null != UnityAnalyticsIntegration.Instance)
			{
				UnityAnalyticsIntegration.Instance.TrackFeaturesBuy("lucky_wheel_spin", 1);
			}
			
			is_bought_spin = true;
			SpinFree();
		}
		else
		{
			if (null != Player.Instance)
			{
				shop.main = gameObject;
			}
			popbuy.main = gameObject;
			popbuy.gameObject.SetActive(true);
		}
	}
	
	void Start()
	{
		ms = MissionManager.Instance;
		ReadOrCreateQueuedRewards();
	}
	
	void Update()
	{
		if(was_free_spin) {
			if (world_time != DateTime.MinValue)
			{
				freespin = (world_time.Subtract(spin_dt).Days > 0);
				btn_free.SetActive(freespin);
				btn_buy.SetActive(!freespin);
			}
			else
			{
				freespin = false;
				btn_free.SetActive(freespin);
				btn_buy.SetActive(!freespin);
			}
		}
		
		if (spintimer > 0)
		{
			spintimer -= Time.deltaTime;
			// The wheel and spinpos move by the same angle, spintimer * deltaTime * 100 * spinmod
			// degrees, so the speed falls as the timer runs down.
			wheel.transform.Rotate(new Vector3(0, 0, spintimer * Time.deltaTime * 100 * spinmod));
			spinpos += spintimer * Time.deltaTime * 100 * spinmod;
			
			// Segment under the pointer, from 0 to 11. For example, spinpos 400 with an offset of
			// 15 gives 745 % 360 = 25, and 25 / 30 = 0.
			int cur_pos = ((int)(spinpos + 360 - random_won_angle) %360/30);
			
			// Below two seconds the wheel is steered. Until won_pos is first reached, adding
			// deltaTime back holds the timer, and so the speed, steady.
			if (spintimer < 2)
			{
				if (cur_pos != won_pos)
				{
					cur_pos = ((int)(spinpos + 360 - random_won_angle) %360/30);
					if (!catched_won_pos)
					{
						spintimer += Time.deltaTime;
					}
					else
					{
						// Once won_pos has been reached, every frame off it sets the timer from
						// pos_counter, so the wheel slows step by step.
						spintimer = pos_counter / 10f;
					}
				}
				else
				{
					catched_won_pos = true;
				}
				
				
				// pos_counter falls by 1.5 per segment change, starting with the won segment
				// itself: 20 - 13 * 1.5 = 0.5. The wheel therefore stops on the thirteenth change,
				// which is won_pos again after a full turn of 12 segments, provided each frame
				// moves less than one segment.
				if (catched_won_pos && cur_pos != prev_pos)
				{
					pos_counter -= 1.5f;
					prev_pos = cur_pos;
				}
				
				if (pos_counter <= 0.5f)
				{
					spintimer = -1;
				}
			}
			
			if (spintimer <= 0)
			{
				GetComponent<AudioSource>().Stop();
				// Same formula as cur_pos. Segment 3 is the only one without a prize, and it opens
				// the lose menu.
				switch ((int)(spinpos + 360 - random_won_angle) %360/30)
				{
				case 0:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GEM, 12);
					break;
				case 1:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 300);
					break;
				case 2:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 1000);
					break;
				case 3:
					GetComponent<AudioSource>().PlayOneShot(sfx_loose);
					loose_menu.SetActive(true);
					break;
				case 4:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GEM, 5);
					break;
				case 5:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 500);
					break;
				case 6:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 2000);
					break;
				case 7:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 100);
					break;
				case 8:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GEM, 1);
					break;
				case 9:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 200);
					break;
				case 10:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 1200);
					break;
				case 11:
					reward.gameObject.SetActive(true);
					reward.Show(MenuReward.TYPE.GOLD, 50);
					break;
				}
			}
		}
	}
	
	void CalculateWonPos()
	{
		// Moves through the queue and wraps to 0 after the last entry; a stored index of -1 starts
		// at entry 0. The index is saved at once, so the next session continues from the following
		// entry.
		last_won_idx++;
		if (last_won_idx > queued_won_rewards.Length - 1) last_won_idx = 0;
		 
		pos_counter = 20;
		prev_pos = -1;
		won_pos = queued_won_rewards[last_won_idx];
		catched_won_pos = false;
		
		PlayerPrefs.SetInt("last_won_idx", last_won_idx);
		PlayerPrefs.Save();
	}
	
	
	void ReadOrCreateQueuedRewards()
	{
		// Always 100 slots, which a stored string fills in order.
		queued_won_rewards = new int[100];
		last_won_idx = PlayerPrefs.GetInt("last_won_idx", -1);
		string queued_rewards = PlayerPrefs.GetString("queued_rewards_str");
		
		if (string.IsNullOrEmpty(queued_rewards))
		{
			// Builds the queue by stepping temp_prob from 0.01 to 1.00 and picking the first
			// segment whose running total of probabilities reaches it. Each segment thus gets
			// about 100 times its weight: 3 entries for segment 0, 10 for segment 1 and 4 for
			// segment 6. Float rounding can shift an entry between neighbouring segments.
			float temp_prob = 0.01f;
			
			for (int qcnt = 0; qcnt < queued_won_rewards.Length; qcnt++)
			{
				float t_prob = probabilities[0];
				
				for (int t = 0; t < probabilities.Length; t++)
				{
					if (temp_prob <= t_prob)
					{
						queued_won_rewards[qcnt] = t;
						break;
					}
					
					if (t + 1 < probabilities.Length)
					{
						t_prob += probabilities[t+1];
					}
				}
				
				temp_prob += 0.01f;
			}
			
			// The queue is stored after this call, so the same order is reused until the saved
			// string is cleared.
			Util.ShuffleArray<int>(queued_won_rewards);
			
			for (int q = 0; q < queued_won_rewards.Length; q++)
			{
				queued_rewards += queued_won_rewards[q].ToString();

				if (q < queued_won_rewards.Length - 1) 
				{
					queued_rewards += ",";
				}
			}
			
			PlayerPrefs.SetString("queued_rewards_str", queued_rewards);
		}
		else
		{
			string[] queued_rewards_arr = queued_rewards.Split(',');
			
			for (int qstr = 0; qstr < queued_rewards_arr.Length; qstr++)
			{
				queued_won_rewards[qstr] = Int32.Parse(queued_rewards_arr[qstr]);
			}
		}
		
		// An index past the end goes back to -1, so the next CalculateWonPos starts at entry 0.
		if (last_won_idx > queued_won_rewards.Length - 1) last_won_idx = -1;
		
		PlayerPrefs.SetInt("last_won_idx", last_won_idx);
		PlayerPrefs.Save();
	}
	
	void OnDestroy () {
		// The reward panel is destroyed together with the wheel.
		Destroy (reward.gameObject);
	}
}
