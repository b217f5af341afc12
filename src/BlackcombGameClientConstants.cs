/// <summary>
/// SKU prefixes of the cheat and random gem packs, and the analytics event name for a completed ad.
/// </summary>
public static class BlackcombGameClientConstants
{
    public const string SKU_CHEAT_GEM_PACK = "GARLETOR_STORE_VC_CHEAT_GEM_";
    public const string SKU_RANDOM_GEM_PACK = "GARLETOR_STORE_VC_RANDOM_GEM_";

    public static class AdAnalyticsEventType
    {
        public const string AD_COMPLETED = "Ad_Completed";
    }
}
