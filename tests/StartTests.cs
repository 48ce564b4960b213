/*
 * Checks what the main menu does when booted: the best score and rank it shows, and Play spending
 * a heart to load district 1, or opening the buy-hearts popup when there are none. It also checks
 * TextManager's lookup and number formatting.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void PlaySpendsAHeartAndRunsDistrictOne ()
	{
		TestWorld.Boot (("hearts", 1), ("best_score", 12345), ("collected_stars", 7));
		Assert.Equal (1, Application.loadedLevel);
		Assert.Equal ("12,345", TestWorld.Find<MenuMain> ("main_menu").txt_bestscore.text);
		// The rank text reads 3 for seven collected stars.
		Assert.Equal ("3", TestWorld.Find<MenuMain> ("main_menu").rank_text.text);

		Host.Tap ("main_menu/btn_play");
		// The one booted heart is spent at the tap, before the district loads.
		Assert.Equal (0, PlayerPrefsM.hearts);
		EngineHost.Run (3f);
		Assert.Equal (Scenes.DISTRICT + 1, Application.loadedLevelName);
		Assert.Equal (1, Player.Instance.CurrentLvl);
		Assert.Equal (0, Debug.errorCount);
	}

	[Fact]
	public void PlayWithNoHeartOpensTheBuyHeartsPopup ()
	{
		TestWorld.Boot ();
		Host.Tap ("main_menu/btn_play");
		Assert.Equal (1, Application.loadedLevel);
		Assert.True (Object.FindObjectOfType<MenuMain> ().popup_heart.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TextManagerRules ()
	{
		TestWorld.Boot ();
		TextManager t = TextManager.Instance;
		// An unknown key comes back unchanged, @ included.
		Assert.Equal ("@no_such_key", t.GetLoc ("@no_such_key"));
		Assert.Equal ("1,234,005", t.FormatNum (1234005));
		Assert.Equal ("0", t.FormatNum (0));
		Assert.Contains ("\n", t.GetLoc ("@shooting_won_mid_text"));
	}
}
