/*
 * Checks the wallet: spending more gems than the balance is refused and leaves it unchanged,
 * credits go through, and PlayerPrefsM.Sync writes the balances to PlayerPrefs. Also covers a
 * store purchase that credits nothing and Util.ClearResponse.
 */
using UnityEngine;
using Xunit;

public class WalletTests
{
	[Fact]
	public void SpendBeyondBalanceIsRefusedAndCreditIsSaved ()
	{
		TestWorld.Boot (("gems", 3));
		Assert.False (ShopManager.ModGems (-5));
		Assert.Equal (3, PlayerPrefsM.gems);
		// Spending exactly the 3 gems held is allowed and leaves 0.
		Assert.True (ShopManager.ModGems (-3));
		Assert.True (ShopManager.ModCoins (250));
		// A toggle reads its preference by name, the lucky charms too.
		Assert.True (ShopManager.ModLucky (2));
		Assert.Equal (2, PlayerPrefsM.getInt ("lucky"));
		PlayerPrefsM.Sync ();
		Assert.Equal (0, PlayerPrefs.GetInt ("gems"));
		Assert.Equal (250, PlayerPrefs.GetInt ("coins"));
	}

	[Fact]
	public void GemPackRefusedByTheStoreCreditsNothing ()
	{
		TestWorld.Boot (("gems", 1));
		// The product id is one past ANDROID_GEMPACK.
		GooglePaymentManager.Purchase (GooglePaymentManager.ANDROID_GEMPACK + 1);
		Assert.Equal (1, PlayerPrefsM.gems);
	}

	[Fact]
	public void ClearResponseTakesTheJsonObjectOutOfTheReply ()
	{
		Assert.Equal ("{\"a\":{\"b\":1}}", Util.ClearResponse ("<!-- x -->\n{\"a\":{\"b\":1}}\n"));
		// Text with no JSON object gives an empty string.
		Assert.Equal (string.Empty, Util.ClearResponse ("no json"));
	}
}
