/*
 * A Unity button that polls the static Control class each frame for touches and swipes, swaps
 * sprite, texture or scale between normal, pushed and disabled looks, and calls a named method on
 * targetObject through SendMessage. Update detects a press, or a release when launchAtRelease is
 * set, and starts a coroutine that runs HandlePush. HandlePush sets buttonDown and a playtimer
 * delay. Later Update frames count playtimer down and, once it is below zero, restore the look and
 * send the message. Toggle and radio state lives in PlayerPrefs under PreferenceValue. The static
 * GlobalLock pauses input on every button, and blocktimer pauses it on this one.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Common/Button")]
public class MenuButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(MenuButton source);

	[HideInInspector]
	public static GameObject GlobalLock;

	public string ____________MAIN_PROPERTIES______________________i;
	
    /// <summary>
    /// When true, HandlePush sends the message at once instead of waiting for Update to see
    /// playtimer drop below zero.
    /// </summary>
    public bool targetFastResponse = false;
    /// <summary>
    /// When true, pressing only plays the sound and arms releaseholder. The push runs when the
    /// touch is released over this object, and the fallback delay is 0.1 s instead of 0.25 s.
    /// </summary>
    public bool launchAtRelease = false;
	
    public bool lockAllOtherButtons; // for tab buttons, idea
    public bool disabled = false;
	/// <summary>
	/// Any value other than NOTHING lets a touch release with the matching swipe push the button.
	/// EVERYTHING accepts any of the four directions, but only while this object is being touched.
	/// </summary>
	public Control.SWIPES swipe_activate;	
	
	public bool blockWhenSwipe = false;
	
	public Camera viewCamera;

	public string ____________SPRITE_______________________________i;
	public Transform buttonModel;
	// sprite renderer
	public Sprite sprNormal;
	public Sprite sprPush;
	public Sprite sprDisabled;

	// texture
	public Texture2D texNormal;
	public Texture2D texPush;
	public Texture2D texDisabled;

	// advanced settings
	public MaterialChanger[] matChanger;

	/// <summary>
	/// Each push flips between the pushed and normal look, and Update then leaves the look alone
	/// when the delay ends.
	/// </summary>
	public bool materialToggle = false;
	/// <summary>
	/// The pushed state scales to 90% of originalScale, for example (2,2,1) becomes (1.8,1.8,0.9).
	/// The disabled state leaves scale unchanged.
	/// </summary>
	public bool scaleChange = false;
	
	public string ____________PARTICLE_EFFECT______________________i;
	public GameObject particle;
	public GameObject position;
	public bool linkToObject = false;

	public string ____________SINGLE_ANIMATION______________________i;
	public AudioClip buttonPushSound;
	public AnimationClip clipPush;
	
	public string ____________MULTI_ANIMATION_____________________i;
	public AnimationStarter[] multiAnim;
	public AnimationStarter[] idleAnim;
	/// <summary>
	/// A value above zero cross-fades into a clip only when it differs from that starter's previous
	/// clip; otherwise the clip is played directly.
	/// </summary>
	public float crossFadeTime;

	public string ____________TOGGLE_AND_RADIO________________________i;
	public MenuButton[]	 ArrowFriends;
	public ToggleMode	 ArrowTogglemode;
	public string		 PreferenceValue;
	/// <summary>
	/// XORed with toggled, so the arrow and renderer visibility are inverted.
	/// </summary>
	public bool			 FlippedToggleMode;
	[HideInInspector]
	public bool			 toggled;

	public string ____________CODE_SETTINGS_____________________________i;
	public GameObject targetObject;
	public string targetFunction = string.Empty;
	public string targetParameter = string.Empty;
	
	public string ____________ENABLE_DISABLE__________________________i;
	public Transform[] SwitchOnList;
	public Transform[] SwitchOffList;

	/// <summary>
	/// State codes passed to ChangeMaterial.
	/// </summary>
	int MATERIAL_NORMAL = 0;
	int MATERIAL_PUSH = 1;
	int MATERIAL_DISABLED = 2;
	
	[HideInInspector]
	public bool prev_disabled = false;

	bool matToggle = false;
	
	bool buttonDown = false;
	/// <summary>
	/// Seconds until a pending push completes. A negative value means completion runs on the next
	/// eligible Update. It counts down in unscaled time, so it still runs while Time.timeScale is
	/// 0.
	/// </summary>
	float playtimer = 0;
	/// <summary>
	/// While above zero, Update returns right after the lock check, so no press, toggle or
	/// completion happens.
	/// </summary>
	float blocktimer = 0;
	int animpos = 0;

	// radio and toggle
	GameObject arrow;
	
	// swipe release
	bool releaseholder = false;

	// state
	public bool switchoff = false;

	/// <summary>
	/// Called on a starter's model button to block it for the length of the clip it plays.
	/// </summary>
	public void SetBlocktimer(float bt)
	{
		blocktimer = bt;
	}

	Vector3 originalScale;

	// shortcut transform
	Transform cachedTransform;

	void OnEnable()
	{
		// The scale is captured on the first enable only, so a button disabled while pressed
		// comes back at its true size.
		if (cachedTransform == null)
			originalScale = transform.localScale;
		cachedTransform = transform;
		
		buttonDown = false;
		// Resets the look so the button never reappears stuck in its pushed state.
		buttinakt ();
	}

	#region change material
	/// <summary>
	/// Each channel changes only when its normal slot is assigned, and a null slot for the
	/// requested state leaves the current image. The texture channel needs a FrameTexture child
	/// that reports isOk.
	/// </summary>
	void ChangeMaterial(int state) {
		// change tex
		if (sprNormal != null) {
			Sprite newTex = null;
			if (state == MATERIAL_NORMAL) newTex = sprNormal;
			if (state == MATERIAL_PUSH) newTex = sprPush;
			if (state == MATERIAL_DISABLED) newTex = sprDisabled;

			if (newTex != null) {
				GetComponent<SpriteRenderer>().sprite = newTex;
			}
		}
		// change scale
		#region initial
		if (scaleChange) {
			if (state == MATERIAL_NORMAL) cachedTransform.localScale = originalScale;
			if (state == MATERIAL_PUSH) cachedTransform.localScale = originalScale * 0.9f;
		}
		#endregion

		if (texNormal != null) {
			Texture2D newTex = null;
			if (state == MATERIAL_NORMAL) newTex = texNormal;
			if (state == MATERIAL_PUSH) 
				newTex = texPush;
			if (state == MATERIAL_DISABLED)
				newTex = texDisabled;
			
				if (newTex != null) {
					FrameTexture frameTexture = GetComponentInChildren<FrameTexture>();
					if (frameTexture != null && frameTexture.isOk()) {
						frameTexture.tex = newTex;
						frameTexture.Rebuild ();
					}
				}
			}
	}
	#endregion
	#region initialize if references missing
	// Use this for initialization
	void Start () {
		bool createAudio = false;
		// Adds a kinematic, gravity-free Rigidbody when none exists, so the object does not fall.
		if ((GetComponent<Rigidbody>()==null)) {
			gameObject.AddComponent<Rigidbody>();
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Rigidbody>().useGravity = false;
		}
		GlobalLock = null;

		if (GetComponent<SpriteRenderer>() != null) {
            // The current sprite replaces sprNormal, so sprite swapping turns on whenever a
            // SpriteRenderer is present.
            sprNormal = GetComponent<SpriteRenderer>().sprite;
		}

		if (viewCamera == null) viewCamera = Camera.main;

		// add audio source if not found
		if (buttonPushSound != null && GetComponent<AudioSource>()==null) 
			createAudio = true;
		
		if (multiAnim.Length>0)
		for (int i=0;i<multiAnim.Length;i++) {
			AnimationStarter anim = multiAnim[i];
			if (anim.model!=null)
			for (int j=0;j<anim.anims.Length;j++) {
			// Any clip with a sound on a starter that has a model also requests an AudioSource.
			if (anim.anims[j].sound!=null) createAudio |= true;
			}
		}
		
		if (createAudio) {
			AudioSource a = gameObject.AddComponent<AudioSource>();
			a.playOnAwake = false;
		}

		ChangeMaterial (MATERIAL_NORMAL);

		// Negative means no push is pending.
		playtimer = -1;
		if (ArrowTogglemode!=ToggleMode.NoToggle) {
			// A missing key defaults to 1, so the button starts on.
			Toggle(PlayerPrefs.GetInt(PreferenceValue,1)>0);
		}
		// Spreads this button's switchoff flag to every MenuButton in its own hierarchy.
		SetSwitchOff(cachedTransform, switchoff);
	}
	#endregion

	#region play sound and button descript
	void PlaySound(AudioClip source) {
		GameObject cam = Camera.main.gameObject;
			// Sound plays through the main camera's AudioSource, and only when that source exists,
			// the clip is non-null and PlayerPrefsM.sound is above zero.
			if (cam.GetComponent<AudioSource>() && source && PlayerPrefsM.sound>0) {
				cam.GetComponent<AudioSource>().PlayOneShot(source);
			}
	}

	public void buttakt() {
		if (disabled) {
			ChangeMaterial (MATERIAL_DISABLED);
		} else {
			ChangeMaterial (MATERIAL_PUSH);
		}
	}

	public void buttinakt() {
		if (disabled) {
			ChangeMaterial (MATERIAL_DISABLED);
		} else {
			ChangeMaterial (MATERIAL_NORMAL);
		}
	}
	
	public void Toggle(bool val) {
		// Compares against the value cached in PlayerPrefsM and writes, saves and syncs only on a
		// change. For example, a stored 1 with val true does nothing.
		bool prev_val = PlayerPrefsM.getInt(PreferenceValue)>0;
		if (prev_val!=val) {
			if (PreferenceValue!=null && PreferenceValue.Length>0) 
				PlayerPrefs.SetInt(PreferenceValue, val ? 1:0);
			PlayerPrefs.Save();
			PlayerPrefsM.Sync();
		}
	}

	/// <summary>
	/// Depth-first walk that sets switchoff on root and on each MenuButton beneath it.
	/// </summary>
	public void SetSwitchOff(Transform root, bool swoff) {
		MenuButton mb = root.GetComponent<MenuButton>();
		if (mb!=null) {
			mb.switchoff = swoff;
		}
		for (int i=0;i<root.childCount;i++) {
			SetSwitchOff(root.GetChild (i), swoff);
		}
	}
	#endregion

	#region MAIN logic for button push
	void HandlePush() {
		// control disabling
		if (disabled) {
			// A push on a disabled button only repaints the disabled look, once per change, and
			// exits before buttonDown is set.
			if (prev_disabled!=disabled) {
				ChangeMaterial(MATERIAL_DISABLED);
				prev_disabled = disabled;
			}
			
			return;
		}
		
		// register the button as down
		buttonDown = true;
	
		// string state managment to switch off and on state of targeted transforms
		for (int i=0;i<SwitchOffList.Length;i++) {
			// The off list is applied before the on list, so a transform in both ends up switched
			// on.
			SetSwitchOff(SwitchOffList[i], true);
		}
		for (int i=0;i<SwitchOnList.Length;i++) {
			SetSwitchOff(SwitchOnList[i], false);
		}

		if (lockAllOtherButtons) {
		}
		
		// play sound
		if (multiAnim.Length <= 0 && !launchAtRelease) {
			PlaySound(buttonPushSound);
		}
		
	
		// change material to pressed state
		if (materialToggle) {
			matToggle = !matToggle;
			ChangeMaterial(matToggle ? MATERIAL_PUSH : MATERIAL_NORMAL);
		} else {
			ChangeMaterial(MATERIAL_PUSH);
		}

		// toggle settings
		if (ArrowTogglemode == ToggleMode.SingleToggle)
			Toggle (!toggled);
		if (ArrowTogglemode == ToggleMode.RadioToggle) {
			Toggle(true);
			if (ArrowFriends!=null) {
				for (int i=0;i<ArrowFriends.Length;i++) {
					if (ArrowFriends[i] != null)
						ArrowFriends[i].Toggle(false);
				}
			}
		}

		// direct touch response
		if (targetFastResponse && targetObject) {
			targetObject.SendMessage(targetFunction, targetParameter);

			buttinakt();
		}
		
		// animation multi
		if (multiAnim.Length > 0) {

			for (int animCount = 0; animCount<multiAnim.Length; animCount++) {
				AnimationStarter anim = multiAnim[animCount];
				
				if (anim.model != null) {
					// With PlayRandom the index is random; otherwise PlayPos cycles and wraps. For
					// example, with three clips PlayPos goes 2 → 0.
					if (anim.PlayRandom) anim.PlayPos = UnityEngine.Random.Range(0, anim.anims.Length);
		
					AnimationClip animCache = anim.anims[anim.PlayPos].anim;
		
					if (crossFadeTime>0 && anim.prevanim != animCache) {
						anim.model.GetComponent<Animation>().CrossFade(animCache.name, crossFadeTime);
					} else {
						anim.model.GetComponent<Animation>().Play(animCache.name);
					}
					
					// Only the first starter can lengthen playtimer, and only when blockWhenPlay
					// is set; a longer pending time is never shortened.
					if (animCount == 0 && anim.blockWhenPlay && playtimer < animCache.length) 
						playtimer = animCache.length;
		
					PlaySound(anim.anims[anim.PlayPos].sound);
					
					anim.PlayPos = (anim.PlayPos + 1) % anim.anims.Length;
					
					MenuButton but = anim.model.GetComponent<MenuButton>();
					if (but && anim.blockWhenPlay) {
						but.SetBlocktimer(animCache.length);
					}
					
					anim.prevanim = animCache;
				}
			}

		} else if (GetComponent<Animation>() && clipPush!=null) {
			GetComponent<Animation>().Rewind(clipPush.name);
			GetComponent<Animation>().Play(clipPush.name);
			playtimer = clipPush.length;
		} else {
			// When no animation applies, fixed delays decide how long the pushed look lasts.
			if (launchAtRelease) {
				playtimer = 0.1f;
			} else {
				playtimer = 0.25f;
			}
		}
		
		// Spawns the effect at the position object when one is given, otherwise at the button, and
		// can parent it there.
		if (particle) {
			if (position) {
			GameObject go = (GameObject)Instantiate(particle, position.transform.position, position.transform.rotation);
			if (linkToObject && go != null) go.transform.parent = position.transform;
			} else {
				GameObject go2 = (GameObject)Instantiate(particle, cachedTransform.position, cachedTransform.rotation);
				if (linkToObject && go2 != null) go2.transform.parent = cachedTransform;
			}
		}
	}

	/// <summary>
	/// HandlePush runs immediately when the coroutine starts; the yield just ends the coroutine a
	/// frame later.
	/// </summary>
	IEnumerator coHandleButtonPress() {
		HandlePush();
		yield return 0;
	}
	#endregion
	#region arrow search
	/// <summary>
	/// Depth-first search that checks a direct child named "on" before descending into each child.
	/// </summary>
	Transform SearchArrow(Transform t) {
		Transform ret = t.FindChild("on");
		if (ret != null) return ret;
		
		for (int i=0;i<t.childCount;i++) {
			ret = SearchArrow(t.GetChild(i));
			if (ret != null) return ret;
		}
		
		return null;
	}
	#endregion


	/// <summary>
	/// Unlike Push, this skips inactive objects and respects blocktimer and GlobalLock.
	/// </summary>
	public void PushLite() {
		if (gameObject.activeInHierarchy) {
		if (blocktimer<=0 && GlobalLock==null) {
			StartCoroutine(coHandleButtonPress());
		}
		}
	}

	public void Push() {
		StartCoroutine(coHandleButtonPress());
	}

	/// <summary>
	/// Plays each clip, sets its time to 0, samples and stops, which poses the models at their
	/// first frame.
	/// </summary>
	public void RewindAnimations() {
		if (GetComponent<Animation>() && GetComponent<Animation>().clip != null) {
			GetComponent<Animation>().Play();
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = 0;
			GetComponent<Animation>().Sample();
			GetComponent<Animation>().Stop();
		}
		if (multiAnim.Length>0) {
			for (int animCount = 0; animCount<multiAnim.Length; animCount++) {
				AnimationStarter anim = multiAnim[animCount];
				
				if (anim.model != null) {
					for (int i=0;i<anim.anims.Length;i++) {
						anim.model.GetComponent<Animation>().Play(anim.anims[i].anim.name);
						anim.model.GetComponent<Animation>()[anim.anims[i].anim.name].time = 0;
						anim.model.GetComponent<Animation>().Sample();
						anim.model.GetComponent<Animation>().Stop(anim.anims[i].anim.name);
					}
				}
			}
		}
	}
	
	#region Update
	void Update() {
		// disable test
		if (disabled) {
			ChangeMaterial(MATERIAL_DISABLED);
			prev_disabled = disabled;
		} else {
			// because some scripts activating the script
			if (prev_disabled != disabled) {
				ChangeMaterial(MATERIAL_NORMAL);
				prev_disabled = disabled;
			}
		}

		// idle anim
		if (idleAnim != null && idleAnim.Length > 0) {
			for (int animCount = 0; animCount<idleAnim.Length; animCount++) {
				AnimationStarter anim = idleAnim[animCount];
				
				// A new idle clip starts only when the model's Animation has nothing playing.
				if (anim.model != null && !anim.model.GetComponent<Animation>().isPlaying) {
					if (anim.PlayRandom) anim.PlayPos = UnityEngine.Random.Range(0, anim.anims.Length);
					
					AnimationClip animCache = anim.anims[anim.PlayPos].anim;
					
					if (crossFadeTime>0 && anim.prevanim != animCache) {
						anim.model.GetComponent<Animation>().CrossFade(animCache.name, crossFadeTime);
					} else {
						anim.model.GetComponent<Animation>().Play(animCache.name);
					}
					
					anim.model.GetComponent<Animation>()[animCache.name].speed = 1.0f;
					
					// Unlike HandlePush, this overwrites playtimer even when the new value is
					// shorter.
					if (animCount == 0 && anim.blockWhenPlay) 
						playtimer = animCache.length;
					
					PlaySound(anim.anims[anim.PlayPos].sound);
					
					anim.PlayPos = (anim.PlayPos + 1) % anim.anims.Length;
					
					MenuButton but = anim.model.GetComponent<MenuButton>();
					if (but && anim.blockWhenPlay) {
						but.SetBlocktimer(animCache.length);
					}
					
					anim.prevanim = animCache;
				}
			}
		}

		# region cancel lock
		if (GlobalLock == gameObject && !buttonDown) {
			Debug.Log ("Global lock release: "+name);
			GlobalLock = null;
		}
		#endregion

		// block timer
		if (blocktimer>0) {
			// Both timers count down together while blocked, so a push delay keeps elapsing.
			blocktimer -= Time.unscaledDeltaTime;
			playtimer -= Time.unscaledDeltaTime;
			return;
		}

		// radio and toggle check
		if (ArrowTogglemode!=ToggleMode.NoToggle) {
			if (PreferenceValue!=null && PreferenceValue.Length>0) 
				toggled = PlayerPrefsM.getInt(PreferenceValue)>0;

			if (arrow == null) {
				Transform arrowTransform = SearchArrow(cachedTransform);
				arrow = arrowTransform != null ? arrowTransform.gameObject : null;
				if (arrow == null) {
					Debug.LogError("HAVE NO ARROW FOR THIS OBJECT: "+cachedTransform.name);
				}
			} else {
				// Example: with toggled true and FlippedToggleMode false, the arrow is shown and
				// the button's own renderer is hidden.
				if (arrow.activeInHierarchy != (toggled ^ FlippedToggleMode)) arrow.SetActive(toggled ^ FlippedToggleMode);
			}
			GetComponent<Renderer>().enabled = (toggled ^ FlippedToggleMode) ? false : true;
		}

		// update counter for pressed button
		if (buttonDown && playtimer<0) {
			buttonDown = false;
			
			if (!disabled) {
			
				if (!materialToggle) {
					ChangeMaterial(MATERIAL_NORMAL);
				}
			
				// Target method
				if (!targetFastResponse && targetObject) {
					targetObject.SendMessage(targetFunction, targetParameter);
				}
			} else {
				ChangeMaterial (MATERIAL_DISABLED);
			}
		} else {
			// Decrements even when no push is pending, so playtimer only grows more negative.
			playtimer -= Time.unscaledDeltaTime;
		}
		
		if (disabled) {
			return;
		}
		
		// holded button refac
		if (releaseholder)
			ChangeMaterial(MATERIAL_PUSH);
		
		// no block all configuration
		if (buttonDown || ((ArrowTogglemode == ToggleMode.RadioToggle) && toggled) || switchoff) {
			// completly blocked
			return;
		}
		
		// Global LOCK
		if (GlobalLock!=null) return;
		

		// general swipe less blocking
		if (Control.touch_rel && (swipe_activate!= Control.SWIPES.NOTHING)) {
			if (Control.swipe == swipe_activate) {
				StartCoroutine(coHandleButtonPress());
				releaseholder = false;
				return;
			} else if (Control.touching == gameObject && swipe_activate == Control.SWIPES.EVERYTHING && (Control.swipe == Control.SWIPES.DOWN_2_UP 
				                                                                                      || Control.swipe == Control.SWIPES.LEFT_2_RIGHT 
				                                                                                      || Control.swipe == Control.SWIPES.RIGHT_2_LEFT 
				                                                                                      || Control.swipe == Control.SWIPES.UP_2_DOWN)) {
				StartCoroutine(coHandleButtonPress());
				releaseholder = false;
				return;
			}
		}

		// BLOCK WHEN SWIPING
		if (blockWhenSwipe && Control.swipe != Control.SWIPES.NOTHING) {
			releaseholder = false;
			return;
		}


		
		// RELEASE HOLDER
		if (releaseholder)  {
			// Sliding off the button cancels the release; releasing over it fires the push.
			if (Control.touching==gameObject) {
				if (Control.touch_rel) {
					StartCoroutine(coHandleButtonPress());
					releaseholder = false;
				}
			} else {
				// cancel release
				releaseholder = false;
				ChangeMaterial(MATERIAL_NORMAL);
			}
		} else {
			if (Control.touch_press && Control.touching==gameObject) {
                               
				if (launchAtRelease) { 
					PlaySound(buttonPushSound);
					releaseholder = true;
				} else {
					StartCoroutine(coHandleButtonPress());
				}
			}
		}
		
	}
	#endregion

	/// <summary>
	/// Restores the scale captured on the first enable.
	/// </summary>
	public void ReturnNormalScale() {
		cachedTransform.localScale = originalScale;
	}

	#region serializable internal classes

	public enum ToggleMode {
		NoToggle,
		SingleToggle,
		RadioToggle
	}

	[System.Serializable]
	public class MaterialChanger
	{
		public GameObject model = null;
		public Sprite sprNormal;
		public Sprite sprPush;
		public Sprite sprDisabled;
	}

	[System.Serializable]
	public class selfAnimationStarter {
		public AnimationClip anim;
		public AudioClip sound;
	}
	
	[System.Serializable]
	public class AnimationStarter
	{
		public GameObject model = null;
		public selfAnimationStarter[] anims;
		public bool PlayRandom;
		public int PlayPos;
		public bool blockWhenPlay;
		
		[HideInInspector]
		public AnimationClip prevanim; 
	}

	#endregion
}
