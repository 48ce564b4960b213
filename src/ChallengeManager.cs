/*
 * Picks two different per-run challenges from a fixed table of five, tracks their progress from
 * gameplay events, and pays one combined reward of coins or gems when both are met.
 * SetupCurrentChallenge must run first. It builds the table on demand, rolls types that avoid the
 * types saved in PlayerPrefs by the previous setup, rolls goals and rewards, fills the HUD and
 * starts the intro popup coroutine. The public Add methods all go through
 * addCurrentChallengeProgress, which updates the HUD text and calls checkCurrentGoalReached. That
 * method marks challenges done and, once both are done, grants the reward and starts the reward
 * popup coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class ChallengeManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; whichever instance ran Awake last is the one stored.
    /// </summary>
    public static ChallengeManager Instance = null;

    public GameObject challengePopup;
    public GameObject challengeDone;
    public TextMesh challengeDescriptionFirst;
    public TextMesh challengeDescriptionSecond;
    public TextMesh challengeReward;
    public GameObject challengeCoin;
    public GameObject challengeGem;
    /// <summary>
    /// HUD group showing the two challenges; shown by setup and ShowChallengeAspect, hidden on
    /// completion and by HideChallengeAspect.
    /// </summary>
    public GameObject challengeAspect;
    /// <summary>
    /// Indexed by the integer value of ChallengeType, so the array must hold a sprite at each
    /// type's value.
    /// </summary>
    public Sprite[] challengeSprites;

    public TextMesh firstChallengeProgress;
    public TextMesh secondChallengeProgress;
    public SpriteRenderer firstChallengeSprite;
    public SpriteRenderer secondChallengeSprite;
    public GameObject firstChallengeDone;
    public GameObject secondChallengeDone;

    public GameObject challengeRewardPopup;
    public GameObject challengeRewardCoin;
    public GameObject challengeRewardGem;
    public TextMesh challengeRewardToGive;

    /// <summary>
    /// Compared with AspectRatioObject constants to pick the reward popup's resting height; it is
    /// assigned from outside this class.
    /// </summary>
    [HideInInspector] public int ar = 0;

    /// <summary>
    /// Built once by setupDefaultChallenges. The current challenges point at entries of this array,
    /// not copies, so goals, progress and done flags are written onto these shared objects.
    /// </summary>
    private GameChallenge[] defaultChallenges;
    private GameChallenge currentChallengeFirst;
    private GameChallenge currentChallengeSecond;

    /// <summary>
    /// Set once both challenges are done; after that addCurrentChallengeProgress ignores every
    /// event, so the reward is not paid a second time through it.
    /// </summary>
    private bool challengeCompleted;

    /// <summary>
    /// One challenge kind: min and max bound the random goal, and currentReward starts as goal
    /// times rewardPerMin and is later converted for gem rewards.
    /// </summary>
    public class GameChallenge
    {
        public ChallengeType challengeType;

        public int min;
        public int max;
        public int currentProgress;
        public int goal;
        public int currentReward;
        public int rewardPerMin = 25;

        public bool isGemsReward;

        public bool isDone;
    }

    /// <summary>
    /// Requires SetupCurrentChallenge to have assigned both challenges, since both references are
    /// dereferenced directly.
    /// </summary>
    public bool isAllChallengeDone
    {
        get { return currentChallengeFirst.isDone && currentChallengeSecond.isDone;}
    }

    private void Awake()
    {
        Instance = this;
    }

    public void SetupCurrentChallenge()
    {
        // In menu mode nothing is rolled or shown; if no challenge was rolled earlier, the null
        // guard in addCurrentChallengeProgress then drops every progress event.
        if(Player.Instance.menumode)
            return;
        
        if(defaultChallenges == null)
            setupDefaultChallenges();

        ChallengeType prev = ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS;
        // -1 is returned when no previous setup was saved, and only then may the first challenge
        // repeat freely.
        int prevInt = PlayerPrefs.GetInt("prevChallengeFirst", -1);

        ChallengeType prevSecond = ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS;
        int prevSecondInt = PlayerPrefs.GetInt("prevChallengeSecond", -1);


        currentChallengeFirst = defaultChallenges[UnityEngine.Random.Range(0, defaultChallenges.Length)];
        currentChallengeSecond = defaultChallenges[UnityEngine.Random.Range(0, defaultChallenges.Length)];

        if(prevInt != -1)
        {
            prev = (ChallengeType) prevInt;

            // Rerolls until the type differs from the last setup's first challenge; with five
            // entries each draw ends the loop with a 4 in 5 chance.
            while(currentChallengeFirst.challengeType.Equals(prev))
            {
                currentChallengeFirst = defaultChallenges[UnityEngine.Random.Range(0, defaultChallenges.Length)];
            }
        }

        // Unlike the first slot, the second is cast even when nothing was stored, so -1 is
        // compared as a type value.
        prevSecond = (ChallengeType) prevSecondInt;

        // Rerolls until the second type differs from both the last setup's second and this setup's
        // first, so the two challenges are always different types; at least three of the five
        // types qualify.
        while(currentChallengeSecond.challengeType.Equals(prevSecond) || currentChallengeSecond.challengeType.Equals(currentChallengeFirst.challengeType))
        {
            currentChallengeSecond = defaultChallenges[UnityEngine.Random.Range(0, defaultChallenges.Length)];    
        }

        // Saved so the next setup avoids repeating the same type in the same slot.
        PlayerPrefs.SetInt("prevChallengeFirst", (int)currentChallengeFirst.challengeType);
        PlayerPrefs.SetInt("prevChallengeSecond", (int)currentChallengeSecond.challengeType);
        PlayerPrefs.Save();

        // Integer Random.Range excludes its upper bound, hence max + 1 so that max itself can be
        // rolled; min 4 and max 8 give a goal from 4 to 8.
        currentChallengeFirst.goal = UnityEngine.Random.Range(currentChallengeFirst.min, currentChallengeFirst.max + 1);
        // Example: a boosters goal of 6 at 50 per unit gives a reward of 300 coins.
        currentChallengeFirst.currentReward = currentChallengeFirst.goal * currentChallengeFirst.rewardPerMin;


        currentChallengeSecond.goal = UnityEngine.Random.Range(currentChallengeSecond.min, currentChallengeSecond.max + 1);
        currentChallengeSecond.currentReward = currentChallengeSecond.goal * currentChallengeSecond.rewardPerMin;

        firstChallengeSprite.sprite = challengeSprites[(int)currentChallengeFirst.challengeType];
        secondChallengeSprite.sprite = challengeSprites[(int)currentChallengeSecond.challengeType];

        // Gems are chosen for both challenges together about one time in five; later only the
        // first challenge's flag decides the payout and the popup icon.
        float gemsProb = UnityEngine.Random.Range(0f, 1f);

        if(gemsProb >= 0.8f)
        {
            currentChallengeFirst.isGemsReward = true;
            currentChallengeSecond.isGemsReward = true;

            // Integer division turns coins into gems and rounds down: a bacteria reward of at most
            // 8 × 25 = 200 becomes 0, while a pipes goal of 9 gives 900 / 250 = 3.
            currentChallengeFirst.currentReward /= 250;
            currentChallengeSecond.currentReward /= 250;
            
            // Guarantees at least one gem in total when both amounts round down to 0.
            if(currentChallengeFirst.currentReward + currentChallengeSecond.currentReward == 0)
            {
                currentChallengeFirst.currentReward = 1;
            }

            challengeGem.SetActive(true);
            challengeCoin.SetActive(false);
        } else {
            challengeGem.SetActive(false);
            challengeCoin.SetActive(true);
        }

         // Scaled after the reward was computed, so the reward follows the unscaled roll: a roll
         // of 15 pays 375 coins but needs 1500 units from AddReachMeters.
         if(currentChallengeFirst.challengeType.Equals(ChallengeType.REACH_DISTANCE))
        {
            currentChallengeFirst.goal *= 100;
        }

        if(currentChallengeSecond.challengeType.Equals(ChallengeType.REACH_DISTANCE))
        {
            currentChallengeSecond.goal *= 100;
        }
        
        // currentProgress is shown as stored on the shared table entry; it is not reset here.
        firstChallengeProgress.text = string.Format("{0}/{1}", currentChallengeFirst.currentProgress, currentChallengeFirst.goal);
        secondChallengeProgress.text = string.Format("{0}/{1}", currentChallengeSecond.currentProgress, currentChallengeSecond.goal);
        
        challengeAspect.SetActive(true);
        // ShowChallengePopup reads the goals, so it must run after the distance scaling above.
        ShowChallengePopup();

        Player.Instance.CheckMinGemsCount();
    }

    public void AddBacteriaDead()
    {
        addCurrentChallengeProgress(1, ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS);
    }

    public void AddReachMeters(int n)
    {
        addCurrentChallengeProgress(n, ChallengeType.REACH_DISTANCE);
    }

    public void AddPickupPowerup()
    {
        addCurrentChallengeProgress(1, ChallengeType.COLLECT_BOOSTERS);    
    }

    public void AddAvoidPoliceCar()
    {
        // Police car and pipe events also go to MissionManager, and this forwarding happens even
        // when no challenge is active.
        MissionManager.Instance.AddAvoidPoliceCar();

        addCurrentChallengeProgress(1, ChallengeType.AVOID_POLICE_CAR);    
    }

    public void AddAvoidSmokingPipes()
    {
        MissionManager.Instance.AddAvoidSmokingPipes();

        addCurrentChallengeProgress(1, ChallengeType.AVOID_SMOKING_PIPES);    
    }

    /// <summary>
    /// Adds n only to unfinished challenges of the matching type; setup keeps the two types
    /// different, so at most one slot advances.
    /// </summary>
    private void addCurrentChallengeProgress(int n, ChallengeType addToType)
    {
        if(currentChallengeFirst == null || currentChallengeSecond == null || challengeCompleted)
            return;

        if(!currentChallengeFirst.isDone && currentChallengeFirst.challengeType.Equals(addToType))
        {
            currentChallengeFirst.currentProgress += n;

            firstChallengeProgress.text = string.Format("{0}/{1}", currentChallengeFirst.currentProgress, currentChallengeFirst.goal);
        }
        
        if(!currentChallengeSecond.isDone && currentChallengeSecond.challengeType.Equals(addToType))
        {
            currentChallengeSecond.currentProgress += n;

            secondChallengeProgress.text = string.Format("{0}/{1}", currentChallengeSecond.currentProgress, currentChallengeSecond.goal);
        } 

        // Runs after every accepted event, even one matching neither challenge, so completion is
        // rechecked each time.
        checkCurrentGoalReached(); 
    }

    private void checkCurrentGoalReached()
    {
        // A challenge is done when progress meets or passes the goal, e.g. 1520 of 1500 distance
        // units.
        if(firstChallengeDone != null && currentChallengeFirst.currentProgress >= currentChallengeFirst.goal)
        {
            currentChallengeFirst.isDone = true;
            firstChallengeDone.SetActive(true);
            firstChallengeProgress.gameObject.SetActive(false);
        }

        if(currentChallengeSecond.currentProgress >= currentChallengeSecond.goal)
        {
            currentChallengeSecond.isDone = true;
            secondChallengeDone.SetActive(true);
            secondChallengeProgress.gameObject.SetActive(false);
        }

        // The guard on challengeCompleted in addCurrentChallengeProgress keeps this branch from
        // paying out twice through that path.
        if(currentChallengeFirst.isDone && currentChallengeSecond.isDone)
        {
            challengeCompleted = true;

            challengeAspect.SetActive(false);
            if(currentChallengeFirst.isGemsReward)
            {
                // Gem payouts add the summed gem count directly; coin payouts below become score
                // at Player.GOLD_COIN_SCORE per coin.
                ShopManager.ModGems(currentChallengeFirst.currentReward + currentChallengeSecond.currentReward);   
            } else {
                Player.Instance.AddBonusScore(currentChallengeFirst.currentReward * Player.GOLD_COIN_SCORE + currentChallengeSecond.currentReward * Player.GOLD_COIN_SCORE);
            }

            MissionManager.Instance.AddChallengeCompleted();

            ShowChallengeDonePopup();
        }
    }

    /// <summary>
    /// Each description is a localized format string with the goal as {0}; a type outside the five
    /// cases leaves it empty.
    /// </summary>
    private void ShowChallengePopup()
    {
        string descriptionFirst = string.Empty;

        if(currentChallengeFirst.challengeType.Equals(ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS))
        {
            descriptionFirst = string.Format(TextManager.Instance.GetLoc("@challenge_defeat_bacterias"), currentChallengeFirst.goal);
        } else if(currentChallengeFirst.challengeType.Equals(ChallengeType.REACH_DISTANCE))
        {
            descriptionFirst = string.Format(TextManager.Instance.GetLoc("@challenge_reach_distance"), currentChallengeFirst.goal);
        } else if(currentChallengeFirst.challengeType.Equals(ChallengeType.COLLECT_BOOSTERS))
        {
            descriptionFirst = string.Format(TextManager.Instance.GetLoc("@challenge_collect_boosters"), currentChallengeFirst.goal);
        } else if(currentChallengeFirst.challengeType.Equals(ChallengeType.AVOID_POLICE_CAR))
        {
            descriptionFirst = string.Format(TextManager.Instance.GetLoc("@challenge_avoid_police_cars"), currentChallengeFirst.goal);
        } else if(currentChallengeFirst.challengeType.Equals(ChallengeType.AVOID_SMOKING_PIPES))
        {
            descriptionFirst = string.Format(TextManager.Instance.GetLoc("@challenge_avoid_smoking_pipes"), currentChallengeFirst.goal);
        }
        
        challengeDescriptionFirst.text = descriptionFirst;


        string descriptionSecond = string.Empty;

        if(currentChallengeSecond.challengeType.Equals(ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS))
        {
            descriptionSecond = string.Format(TextManager.Instance.GetLoc("@challenge_defeat_bacterias"), currentChallengeSecond.goal);
        } else if(currentChallengeSecond.challengeType.Equals(ChallengeType.REACH_DISTANCE))
        {
            descriptionSecond = string.Format(TextManager.Instance.GetLoc("@challenge_reach_distance"), currentChallengeSecond.goal);
        } else if(currentChallengeSecond.challengeType.Equals(ChallengeType.COLLECT_BOOSTERS))
        {
            descriptionSecond = string.Format(TextManager.Instance.GetLoc("@challenge_collect_boosters"), currentChallengeSecond.goal);
        } else if(currentChallengeSecond.challengeType.Equals(ChallengeType.AVOID_POLICE_CAR))
        {
            descriptionSecond = string.Format(TextManager.Instance.GetLoc("@challenge_avoid_police_cars"), currentChallengeSecond.goal);
        } else if(currentChallengeSecond.challengeType.Equals(ChallengeType.AVOID_SMOKING_PIPES))
        {
            descriptionSecond = string.Format(TextManager.Instance.GetLoc("@challenge_avoid_smoking_pipes"), currentChallengeSecond.goal);
        }

        challengeDescriptionSecond.text = descriptionSecond;

        // The same summed reward is shown for coins or gems; the icon was chosen in
        // SetupCurrentChallenge.
        int totalReward = currentChallengeFirst.currentReward + currentChallengeSecond.currentReward;

        challengeReward.text = string.Format(TextManager.Instance.GetLoc("@reward") + ": {0}", totalReward);

        // Waits one second before sliding the popup in.
        StartCoroutine(hidePopup(1f));
    }

    private void ShowChallengeDonePopup()
    {
        int totalReward = currentChallengeFirst.currentReward + currentChallengeSecond.currentReward;

        challengeRewardToGive.text = string.Format(TextManager.Instance.GetLoc("@reward") + ": +{0}", totalReward);

        // Shows the reward popup without delay.
        StartCoroutine(hideRewardPopup(0f));
    }

    /// <summary>
    /// Slides the popup to local y 0 over half a second, holds it for three seconds, slides it to y
    /// 8, and destroys the object one second later.
    /// </summary>
    private IEnumerator hidePopup(float waitBeforeShow = 0f)
    {
        yield return new WaitForSeconds(waitBeforeShow);

        challengePopup.transform.DOLocalMoveY(0f, 0.5f, false);
        challengePopup.SetActive(true);

        yield return new WaitForSeconds(3f);

        challengePopup.transform.DOLocalMoveY(8f, 0.5f, false);

        yield return new WaitForSeconds(1f);

        Destroy(challengePopup);
    }

    /// <summary>
    /// Sets the icon from the first challenge's gem flag before waiting, then runs the same
    /// slide-in, hold, slide-out and destroy sequence as hidePopup.
    /// </summary>
    private IEnumerator hideRewardPopup(float waitBeforeShow = 0f)
    {
        if(currentChallengeFirst.isGemsReward)
        {
            challengeRewardGem.SetActive(true);
            challengeRewardCoin.SetActive(false);
        } else {
            challengeRewardGem.SetActive(false);
            challengeRewardCoin.SetActive(true);
        }

        yield return new WaitForSeconds(waitBeforeShow);

        // The resting height depends on ar: 3.5 for AR_43, 3 for AR_32, and 2.5 for any other
        // value.
        if(ar == AspectRatioObject.AR_43) {
            challengeRewardPopup.transform.DOLocalMoveY(3.5f, 0.5f, false);
        } else if(ar == AspectRatioObject.AR_32) {
            challengeRewardPopup.transform.DOLocalMoveY(3f, 0.5f, false);
        }
        else {
            challengeRewardPopup.transform.DOLocalMoveY(2.5f, 0.5f, false);
        }

        challengeRewardPopup.SetActive(true);

        yield return new WaitForSeconds(3f);

        challengeRewardPopup.transform.DOLocalMoveY(8f, 0.5f, false);

        yield return new WaitForSeconds(1f);

        Destroy(challengeRewardPopup);
    }

    /// <summary>
    /// Fixed table of five challenge kinds with goal bounds and coin reward per unit; pipes pay the
    /// most per unit at 100.
    /// </summary>
    private void setupDefaultChallenges()
    {
        defaultChallenges = new GameChallenge[5];

        defaultChallenges[0] = new GameChallenge(){ challengeType = ChallengeType.DEFEAT_NUMBER_OF_BACTERIAS,
                                                    min = 4,
                                                    max = 8,
                                                    rewardPerMin = 25 };


        defaultChallenges[1] = new GameChallenge(){ challengeType = ChallengeType.REACH_DISTANCE,
                                                    min = 10,
                                                    max = 22,
                                                    rewardPerMin = 25 };


        defaultChallenges[2] = new GameChallenge(){ challengeType = ChallengeType.COLLECT_BOOSTERS,
                                                    min = 3,
                                                    max = 9,
                                                    rewardPerMin = 50 };

        defaultChallenges[3] = new GameChallenge(){ challengeType = ChallengeType.AVOID_POLICE_CAR,
                                                    min = 6,
                                                    max = 12,
                                                    rewardPerMin = 50 };

        defaultChallenges[4] = new GameChallenge(){ challengeType = ChallengeType.AVOID_SMOKING_PIPES,
                                                    min = 3,
                                                    max = 9,
                                                    rewardPerMin = 100 };
    }

    public void ShowChallengeAspect()
    {
        // Shown only after a challenge has been rolled, so the HUD is not shown before the first
        // setup.
        if(currentChallengeFirst != null)
            challengeAspect.SetActive(true);
    }

    public void HideChallengeAspect()
    {
        challengeAspect.SetActive(false);
    }
}
