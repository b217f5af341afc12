/*
 * Looks up a localized string by key through LocManager's singleton.
 */
using TalviNia;

public static class BBLocalize
{
    public static string Get(string key)
    {
        return LocManager.Instance.GetLocString(key);
    }
}
