/*
 * Keeps one object alive across scenes that initializes Unity Ads and plays the rewarded-video
 * placement on request. A show waits until the placement is ready, pauses the game with
 * Time.timeScale 0 and passes a result callback; a finished video only raises a flag, and Update
 * hands out the reward after a short real-time delay. Rewards and errors go by SendMessage to
 * whichever of continueMenu or menuShop is still set, and both are cleared once a reward is
 * delivered or the video does not finish. Once the placement reports a state other than ready or
 * waiting, no_more_ads blocks later shows.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using UnityEngine.Advertisements;

/// <summary>
/// Persistent singleton for rewarded videos. The caller sets continueMenu or menuShop before a
/// show, and the matching reward message goes to the one that asked.
/// </summary>
public class AdvertisementUnity : MonoBehaviour {
    public static AdvertisementUnity Instance = null;

    public MenuKey continueMenu;
    public MenuShop menuShop;

    /// <summary>
    /// Set by the ad result callback and read by Update, which delivers the reward while it is true
    /// and the delay has run out.
    /// </summary>
    bool can_continue = false;
    /// <summary>
    /// Stays true for the rest of this object's life; only Start clears it.
    /// </summary>
    bool no_more_ads = false;

    /// <summary>
    /// Real-time seconds left before the reward is delivered, counted down with unscaled time
    /// because the game is paused during the ad.
    /// </summary>
    float timer = 0;

    private void Start() {

        // Start, not Awake, enforces the singleton: a copy loaded with a later scene destroys
        // itself, and the first instance keeps running.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        no_more_ads = false;

        if (Advertisement.isSupported && !Advertisement.isInitialized) {
            StartCoroutine(Init());
        }
    }


    IEnumerator Init() {
        // Waits one frame before initializing the SDK.
        yield return 0;
        Advertisement.Initialize(Constants.UNITY_ADS_PROJECT_ID);
    }


    void ShowVideoAdsGems() {
        // Each show rewards only the menu that asked for it, not one left from an earlier request.
        continueMenu = null;
        if (Advertisement.isInitialized && !no_more_ads) {
            ShowVideoAds();
        }
        else {
            processError("Error");
        }
    }

    void ShowVideoAdsContinue() {
        menuShop = null;
        if (Advertisement.isInitialized && !no_more_ads) {
            ShowVideoAds();
        }
        else {
            processError("Error");
        }
    }


    void ShowVideoAds() {
        StartCoroutine(ShowRewardedZoneAdsEnumerator());
    }


    public bool CanShowAds() {
        if(Util.IsInternetConnection() && !no_more_ads && Advertisement.isSupported && Advertisement.isInitialized) {
            return true;
        } else {
            return false;
        }
    }


    IEnumerator ShowRewardedZoneAdsEnumerator() {
        if (null != PopupStatus.Instance) {
            PopupStatus.Instance.ShowStatusWOCloseBtn(TextManager.Instance.GetLoc("@waiting_for_ads_init"));
        }
        // Polls every half second while the SDK is initialized but the placement is not ready; any
        // state other than READY or WAITING means no more ads, so it gives up. If the SDK is not
        // initialized the loop is skipped.
        while (Advertisement.isInitialized && !Advertisement.IsReady("rewardedVideo")) {
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));
            if (Advertisement.GetPlacementState().Equals(PlacementState.READY) || Advertisement.GetPlacementState().Equals(PlacementState.WAITING)) {
                continue;
            } else {
                no_more_ads = true;
                processError("No More ADs today");
                yield break;
            }
        }

        try {
            // Check if UnityAds ready
            if (Advertisement.IsReady("rewardedVideo")) {
                // The game stays paused while the ad plays; nothing in this class sets it back
                // after a finished video, and processError restores 1 only when the active scene's
                // build index is below 2.
                Time.timeScale = 0f;
                can_continue = false;
                var options = new ShowOptions {
                    resultCallback = result => {
                        if (result == ShowResult.Finished) {
                            timer = 0.5f;
                            can_continue = true;

                        } else {
                            processError(result.ToString());
                            continueMenu = null;
                            menuShop = null;
                        }                        
                    }
                };
                Advertisement.Show("rewardedVideo", options);
            } else if (Advertisement.GetPlacementState().Equals(PlacementState.NOT_AVAILABLE)) {
                no_more_ads = true;
                processError("No More ADs today");
            } else {
                // Any other state retries by starting this coroutine again, which shows the
                // waiting popup once more.
                StartCoroutine(ShowRewardedZoneAdsEnumerator());
            }
        } catch(Exception) {
            if (null != PopupStatus.Instance) {
                PopupStatus.Instance.ShowStatus("Error on loading\nVideo ADs");
            }
        }
    }

    private void Update() {
        if (!can_continue) return;

        if(timer > 0) {
            timer -= Time.unscaledDeltaTime;
        } else {
            if(null != PopupStatus.Instance) {
                PopupStatus.Instance.SendMessage("Close");
            }

            if (null != continueMenu) {
                continueMenu.SendMessage("ContinueAfterVideoAdsWatch");
            }

            if(null != menuShop) {
                menuShop.SendMessage("GiveFreeGems");
            }

            continueMenu = null;
            menuShop = null;
            can_continue = false;            
        }
    }

    private void processError(string str) {
        if(null != PopupStatus.Instance) {
            PopupStatus.Instance.ShowStatus("Video ADs\n" + str);
        }

        // Only continueMenu is told of a failure; menuShop receives nothing here.
        if (null != continueMenu) {
            continueMenu.SendMessage("ContinueAfterVideoAdsError");
        }


        if (SceneManager.GetActiveScene().buildIndex < 2) {
            Time.timeScale = 1f;
        }
    }

}
