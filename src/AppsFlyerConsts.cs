/// <summary>
/// AppsFlyer event and parameter names for reporting a purchase, its currency, revenue and content.
/// </summary>
public static class AppsFlyerConsts {
    public const string AF_PURCHASE = "af_purchase";
    public const string AF_CURRENCY = "af_currency";
    public const string AF_REVENUE = "af_revenue";
    public const string AF_CONTENT = "af_content";
    public const string AF_CONTENT_ID = "af_content_id";
}
