using TalviNia.Analytics;
using UnityEngine;

public partial class BlackcombAnalytics : MonoBehaviour
{
	static BlackcombAnalytics instance;

	/// <summary>
	/// The analytics component, kept on the LeanplumManager object (added there the first time it is asked for).
	/// </summary>
	public static BlackcombAnalytics Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject host = Singleton<LeanplumManager>.Instance.gameObject;
				instance = host.GetComponent<BlackcombAnalytics>() ?? host.AddComponent<BlackcombAnalytics>();
			}
			return instance;
		}
	}

	public static bool initialized
	{
		get { return instance != null && instance.IsInitialized; }
	}

	/// <summary>
	/// Hands the events to Leanplum and the navigator analytics, starts the other analytics services, and lets the
	/// component start: Start() registers the listeners and marks it initialized.
	/// </summary>
	public void InitializeAnalytics()
	{
		analyticsProvider = Singleton<LeanplumManager>.Instance;
		navAnlyticsProvider = Singleton<NavigatorAnalytics>.Instance;
		LornetroGoogleAnalytics.Create(LornetroAnalyticsSettings.GoogleAnalyticsAndroidTrackingCode, LornetroAnalyticsSettings.GoogleAnalyticsiOSTrackingCode, PlatformInfo.GetVersion());
		LornetroAppsFlyer.Init(LornetroAnalyticsSettings.AppsFlyerAppId, LornetroAnalyticsSettings.AppsFlyerKey);
		LornetroFacebookAnalytics.Init();
		enabled = true;
	}
}
