/*
 * Runs one tutorial step, chosen by the object's name, when a 2D collider enters its trigger: the
 * game freezes, the step's popup and text appear, and the step waits for the matching touch button
 * or gamepad input before time resumes. A countdown in holdme keeps the popup up for a moment,
 * then, once time runs again, hides it and retires the step. The static show_jump is shared by
 * every box and decides whether the jetpack buttons are visible. Step 7 ends the tutorial for
 * good, saving a preference flag and starting the normal challenge.
 */
using UnityEngine;

public class TutorialBox : MonoBehaviour {
    bool activated;
    GameObject gui;
    GameObject pop;
    Player pl;

    bool finished;

    /// <summary>
    /// Shared by every box; each Start resets it to 0, and any positive value shows both jetpack
    /// buttons in every box's Update.
    /// </summary>
    static float show_jump = 0;

    /// <summary>
    /// Countdown in seconds, set to 3 on trigger; input is accepted only once it reaches 2 or less.
    /// </summary>
    float holdme = 0;

    int id = -1;
    void Start() {
        activated = false;
        finished = false;
        show_jump = 0;
        holdme = 0;

        pl = Player.Instance;

        id = 0;
        // Scans all 30 numbers and keeps the last match, defaulting to 0: 'tutorial_05' matches
        // 'tutorial_0' + 5 and gives 5, and 'tutorial_12' gives 12.
        for (int i = 0; i<30; i++) {
            if(name.Equals("tutorial_0" + i)) {
                id = i;
            } else if (name.Equals("tutorial_" + i)) {
                id = i;
            }
        }

        var par = Hud.Instance.tutor_pops.transform;

        pop = par.gameObject;
        // The text object's suffix is the name after its first nine characters, the length of
        // 'tutorial_', so 'tutorial_05' looks up 'tutorial_text_05'.
        gui = par.FindChild("tutorial_text_" + name.Substring(9)).gameObject;
        if(pl.gamebutton_jetpack_left.gameObject.activeInHierarchy) pl.gamebutton_jetpack_left.gameObject.SetActive(false);
        if (pl.gamebutton_jetpack_right.gameObject.activeInHierarchy) pl.gamebutton_jetpack_right.gameObject.SetActive(false);

        if (pl.gamebutton_shoot_left.gameObject.activeInHierarchy) pl.gamebutton_shoot_left.gameObject.SetActive(false);
        if (pl.gamebutton_shoot_right.gameObject.activeInHierarchy) pl.gamebutton_shoot_right.gameObject.SetActive(false);

        

        // Steps 5 and 6 start with their shoot buttons disabled; the step re-enables them once its
        // input window opens.
        if (id == 5) {
            pl.gamebutton_shoot_right.disabled = true;
        } if (id == 6) {
            pl.gamebutton_shoot_right.disabled = true;
            pl.gamebutton_shoot_left.disabled = true;
        }
    }


    void Update() {
        if (Hud.Instance.isPause()) return;
        // Turning the object off still lets the rest of this frame run.
        if(!Game.Instance.tutorial) {
            gameObject.SetActive(false);
        }

        if (pl.gamebutton_jetpack_left.gameObject.activeInHierarchy != show_jump > 0) pl.gamebutton_jetpack_left.gameObject.SetActive(show_jump > 0);
        if (pl.gamebutton_jetpack_right.gameObject.activeInHierarchy != show_jump > 0) pl.gamebutton_jetpack_right.gameObject.SetActive(show_jump > 0);

        if (finished) return;

        if (activated) {
            switch (id) {
                case 0:
                    show_jump = 100000;

                    if (holdme <= 2) {
                        // && binds tighter than ||, so either the touch button alone or a
                        // connected gamepad with the button pressed this frame resumes time.
                        if (pl.gamebutton_jetpack_right.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetButtonDown("Jump")) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 1:
                    show_jump = 100000;
                    if (holdme <= 2) {
                        if (pl.gamebutton_jetpack_left.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetAxis("Vertical") > 0) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 2:
                    show_jump = 100000;
                    if (holdme <= 2) {
                        if (pl.gamebutton_jetpack_right.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetButtonDown("Jump")) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 3:
                    show_jump = 100000;
                    if (holdme <= 2) {
                        // Needs both touch buttons held together, or a gamepad pushed up with Jump
                        // pressed in the same frame.
                        if (pl.gamebutton_jetpack_left.isTouchOn() && pl.gamebutton_jetpack_right.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetAxis("Vertical") > 0 && Input.GetButtonDown("Jump")) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 4:
                    show_jump = 100000;
                    if (holdme <= 2) {
                        if (pl.gamebutton_jetpack_left.isTouchOn() && pl.gamebutton_jetpack_right.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetAxis("Vertical") > 0 && Input.GetButtonDown("Jump")) {
                            Time.timeScale = 1;
                        }
                    }
                    // Above 2.1 the countdown runs in real time while the game is frozen, so for
                    // roughly the first 0.9 seconds the player is raised at 5 units per second
                    // until it reaches y 4.9.
                    if (holdme > 2.1f) {
                        //move the guy to the top
                        if (pl.cachedTransform.position.y < 4.9f) {
                            var pos = pl.cachedTransform.position;
                            pos.y += 5 * Time.unscaledDeltaTime;
                            pl.cachedTransform.position = pos;
                        }
                    }
                    processHoldMe();
                    break;
                case 5:
                    pl.gamebutton_shoot_right.gameObject.SetActive(true);
                    if (holdme <= 2) pl.gamebutton_shoot_right.disabled = false;
                    if (holdme <= 2) {
                        if (pl.gamebutton_shoot_right.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetButtonDown("Fire")) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 6:
                    pl.gamebutton_shoot_left.gameObject.SetActive(true);
                    // This step swaps which shoot button is shown; the right jetpack button is
                    // brought back when the step retires in processHoldMe.
                    pl.gamebutton_shoot_right.gameObject.SetActive(false);
                    if (holdme <= 2) pl.gamebutton_shoot_left.disabled = false;
                    if (holdme <= 2) {
                        if (pl.gamebutton_shoot_left.isTouchOn() || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && Input.GetButtonDown("Fire")) {
                            Time.timeScale = 1;
                        }
                    }
                    processHoldMe();
                    break;
                case 7:
                    show_jump = 100000;
                    if (holdme <= 2) {
                        // Any touch or gamepad input completes the tutorial at once, without
                        // waiting for the countdown.
                        if (Control.touch_on || GamePadChecker.Instance != null && GamePadChecker.Instance.isConnected && (Input.GetButtonDown("Fire")|| Input.GetButtonDown("Jump")|| Input.GetAxis("Vertical") > 0)) {
                            Time.timeScale = 1;
                            show_jump = 10000000;
                            pl.gamebutton_jetpack_left.gameObject.SetActive(true);
                            pl.gamebutton_jetpack_right.gameObject.SetActive(true);
                            pl.gamebutton_shoot_left.gameObject.SetActive(true);
                            pl.gamebutton_shoot_right.gameObject.SetActive(true);

                            PlayerPrefs.SetInt("tutorial_finished", 1);
                            PlayerPrefs.Save();
                            
                            Game.Instance.tutorial = false;
                            Hud.Instance.distance_to_finish_go.SetActive(true);
                            ChallengeManager.Instance.SetupCurrentChallenge();
                            pl.LaunchBackpack();
                            pl.gamebutton_shoot_right.disabled = false;
                            pl.gamebutton_shoot_left.disabled = false;

                            pop.SetActive(false);
                            gui.SetActive(false);

                            finished = true;

                            if(null != UnityAnalyticsIntegration.Instance) UnityAnalyticsIntegration.Instance.TrackTutorial(false);

                            // Destroys the shared popup parent that every box looked up in Start.
                            Destroy(Hud.Instance.tutor_pops);
                        }
                    }

                    // Unlike other steps, step 7 never retires on a timeout; the countdown here
                    // only runs down, and the step ends only through the input above.
                    if (holdme > 1.9f) {
                        holdme -= Time.unscaledDeltaTime;
                    } else {
                        holdme -= Time.deltaTime;
                    }

                    pl.gamebutton_jetpack_left.GetComponent<SpriteRenderer>().color = Color.white;
                    pl.gamebutton_jetpack_right.GetComponent<SpriteRenderer>().color = Color.white;
                    break;
            }
        }
    }

    void processHoldMe() {
        // From 3 down to 1.9 the countdown uses real time, about 1.1 seconds while frozen; below
        // that it uses scaled time, which stands still until the step's input sets timeScale back
        // to 1. After that the last 1.9 game seconds run out and the step hides its popup and
        // switches itself off.
        if (holdme > 1.9f) {
            holdme -= Time.unscaledDeltaTime;
        }
        else {
            holdme -= Time.deltaTime;
            if (holdme < 0) {
                finished = true;
                pop.SetActive(false);
                gui.SetActive(false);
                

                if (id == 6) {
                    pl.gamebutton_jetpack_right.gameObject.SetActive(true);
                }
                gameObject.SetActive(false);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (finished) return;
        // Any 2D collider entering starts the step; disabling the collider keeps it from starting
        // twice.
        Time.timeScale = 0f;
        holdme = 3;
        pop.SetActive(true);
        gui.SetActive(true);
        activated = true;
        GetComponent<Collider2D>().enabled = false;
    }
}
