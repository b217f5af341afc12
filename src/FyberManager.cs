using UnityEngine;

/// <summary>
/// The Fyber ads SDK's manager: starts the SDK's plugin for the user; initialized once the plugin has started.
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
		SponsorPayPlugin plugin = SponsorPayPluginMonoBehaviour.PluginInstance;
		plugin.EnableLogging(enableLogging);
		initialized = !string.IsNullOrEmpty(plugin.start(appKey, userId, securityToken));
	}
}
