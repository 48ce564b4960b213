using UnityEngine;

/// <summary>
/// Holds purchase constants only; no purchase flow is implemented here.
/// </summary>
public class OpenIABPurchaseManager : MonoBehaviour 
{
	public const string ANDROID_GEMPACK = "gem_pack_";
	private const string google_store_base64EncodedPublicKey = "";
	
	static bool _isInitialized = false;
	
}
