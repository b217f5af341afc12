// Stand-in for Fyber's (SponsorPay's) SponsorPayPluginMonoBehaviour: it holds the plugin that the game talks to.
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	public static SponsorPayPlugin PluginInstance = new SponsorPayPlugin();

	public static void ResetStaticVariables()
	{
		PluginInstance = new SponsorPayPlugin();
	}
}
