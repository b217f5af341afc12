/// <summary>
/// Holds the store link and reports this build's client type.
/// </summary>
public static class AppConfig
{
    public const string storeUrl = "market://details?id=com.zalbeniagames.lotb";

    public static online.common.ClientType GetClientType()
    {
        return online.common.ClientTypes.ForThisBuild;
    }
}
