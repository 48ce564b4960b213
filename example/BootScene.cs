// The boot scene (0: the managers that keep themselves across scenes) and the loading scene (2).
using UnityEngine;

public static partial class Scenes
{
	static void BuildBoot ()
	{
		// Each Obj call below passes this root's transform as its parent, so all twelve managers
		// end up as children of one object.
		Transform managers = Root ("managers").transform;
		Obj<FacebookManager> ("FacebookManager", managers);
		// ImageCache gets a 4x4 Texture2D in fb_user_not_found_pic, so that field holds a texture
		// instead of being left unset.
		Obj<ImageCache> ("ImageCache", managers).fb_user_not_found_pic = new Texture2D (4, 4);
		Obj<GooglePlayCenter> ("GooglePlayCenter", managers);
		Obj<iOSPlayCenter> ("iOSPlayCenter", managers);
		Obj<AdvertisementUnity> ("AdvertisementUnity", managers);
		Obj<GooglePaymentManager> ("GooglePaymentManager", managers);
		Obj<PlayerDataManager> ("PlayerDataManager", managers);
		Obj<AchievementsManager> ("AchievementsManager", managers);
		Obj<AdmobGameManager> ("AdmobGameManager", managers);
		Obj<UnbiasedTime> ("UnbiasedTime", managers);
		Obj<GamePadChecker> ("GamePadChecker", managers);
		Obj<UnityAnalyticsIntegration> ("UnityAnalyticsIntegration", managers);
		// The Loading component sits under its own boot root, apart from the managers, and is the
		// only one here with boot set to true.
		Obj<Loading> ("boot", Root ("boot").transform).boot = true;
	}

	static void BuildLoading ()
	{
		Transform root = Root ("loading").transform;
		// The MainCamera tag is what Unity's Camera.main looks up.
		Obj<Camera> ("Main Camera", root).gameObject.tag = "MainCamera";
		// The tip text is created under the same loading root and handed to the loader as txt_tip.
		Obj<Loading> ("loader", root).txt_tip = Text ("txt_tip", root);
	}
}
