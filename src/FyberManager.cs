using UnityEngine;

/// <summary>
/// The Fyber ads SDK's manager. The SDK is not in this build: initialising is accepted and logged, and the
/// manager reports itself initialized so that the login flow goes on.
/// </summary>
public class FyberManager : Singleton<FyberManager>
{
	public bool initialized;

	public static new void ResetStaticVariables()
	{
		Singleton<FyberManager>.SingletonResetStaticVariables();
	}

	public void Initialize(string securityToken, string userId, string appKey, bool enableLogging)
	{
		Debug.Log("FyberManager: initialize for user " + userId + " (SDK not in this build)");
		initialized = true;
	}
}
