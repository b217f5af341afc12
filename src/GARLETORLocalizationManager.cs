using TalviNia;

// The battle screen's localised strings, read from LocManager.
public static class GARLETORLocalizationManager
{
    public static string Get(string key)
    {
        return LocManager.Instance.GetLocString(key);
    }
}
