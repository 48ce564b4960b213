/// <summary>
/// Game-wide settings: server, store links, ids, prices and gameplay tuning.
/// </summary>
public class Constants
{
	// Not const: tests and the example point it at their own stand-in server.
	public static string SERVER_URL = "http://127.0.0.1:8765/";
	public static string SERVER_SELFIES_THUMBS_URL = "selfies/thumbs/";
	public static string SERVER_SELFIES_ORIG_URL = "selfies/orig/";

	public static string GAME_NAME = "Runner";
	public static string SHARE_APP_URL = "https://play.google.com/store/apps/details?id=com.example.runner";
	public static string RATE_APP_URL = "https://play.google.com/store/apps/details?id=com.example.runner";
	public static string EMAIL_LOW_RATE_ME = "feedback@example.com";
	public static int MIN_RATE_ME_STARS = 4;

	public static string UNITY_ADS_PROJECT_ID = "0000000";

	// Gem price of each district, by district number - 1; district 1 is open from the start.
	public static int[] district_prices = { 0, 10, 20, 30, 40 };
	// Gems taken off the next district's price in the 'shooting lost' offer.
	public static int DISTRICT_DISCOUNT = 5;

	// Gems of each real-money gem pack, by pack number - 1 (sku GooglePaymentManager.ANDROID_GEMPACK + number).
	public static int[] gem_packs = { 10, 25, 60, 130, 300 };

	public static int DAILY_BONUS_COINS = 500;

	// Run speed grows by 1 every SPEED_UP_IN_METERS units, up to MAX_SPEED_UP (base speed is 10).
	public static int SPEED_UP_IN_METERS = 250;
	public static int MAX_SPEED_UP = 6;
	// Forward speed while flying through the shooting stage.
	public static float SHOOTING_SPEED = 12f;

	public static string LEAD_GLOBAL_RANKINGS = "lead_global_rankings";

	public static string ACH_HERO_OF_BIG_APPLE = "ach_hero_of_big_apple";
	public static string ACH_RESPECTED = "ach_respected";
	public static string ACH_VIP = "ach_vip";
	public static string ACH_HOUSE_FOR_FRIENDS = "ach_house_for_friends";
	public static string ACH_HIGHCHARGED_PERSONA = "ach_highcharged_persona";
	public static string ACH_BRONZETRAVELER = "ach_bronze_traveler";
	public static string ACH_SILVERTRAVELER = "ach_silver_traveler";
	public static string ACH_GOLDTRAVELER = "ach_gold_traveler";
	public static string ACH_BRONZEGUARDIAN = "ach_bronze_guardian";
	public static string ACH_SILVERGUARDIAN = "ach_silver_guardian";
	public static string ACH_GOLDGUARDIAN = "ach_gold_guardian";
	public static string ACH_HIGH_FLIGHT = "ach_high_flight";
	public static string ACH_GOLD_DIGGER = "ach_gold_digger";
	public static string ACH_TREASURE_CHEST = "ach_treasure_chest";
	public static string ACH_CHALLENGE_ERA = "ach_challenge_era";
}
