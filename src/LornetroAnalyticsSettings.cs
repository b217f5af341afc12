/*
 * Supplies fixed key strings for Leanplum, AppsFlyer and Google Analytics as static read-only
 * properties, so callers read them without an instance.
 */
using UnityEngine;

/// <summary>
/// Container for constant strings used for external analytic key references
/// </summary>
public class LornetroAnalyticsSettings {

    #region LEANPLUM
    /// <summary>
    /// Expression-bodied properties return the same literal on every read; none of them can be set
    /// at run time.
    /// </summary>
    public static string LeanplumAppId => "LEANPLUM_APP_ID_PLACEHOLDER";
    public static string LeanplumProdKey => "LEANPLUM_PROD_KEY_PLACEHOLDER";
    public static string LeanplumDevKey => "LEANPLUM_DEV_KEY_PLACEHOLDER";
    #endregion

#region APPSFLYER
    /// <summary>
    /// AppsFlyer key and app id, kept together in their own region.
    /// </summary>
    public static string AppsFlyerKey => "APPSFLYER_KEY_PLACEHOLDER";
    public static string AppsFlyerAppId => "APPSFLYER_APP_ID_PLACEHOLDER";
#endregion

#region GOOGLE ANALYTICS
    /// <summary>
    /// Google Analytics keeps one tracking code per platform, Android and iOS.
    /// </summary>
    public static string GoogleAnalyticsAndroidTrackingCode => "GA_ANDROID_TRACKING_CODE_PLACEHOLDER";
    public static string GoogleAnalyticsiOSTrackingCode => "GA_IOS_TRACKING_CODE_PLACEHOLDER";
#endregion

}
