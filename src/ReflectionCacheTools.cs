/// <summary>
/// Returns a member's value read from the context as ToString text, or null when the value is null.
/// </summary>
public static class ReflectionCacheTools
{
    public static string GetDisplayValue<T>(ReflectionCache.MemberEntry memberEntry, T context)
    {
        object value = memberEntry.GetValue(context);
        string s = value == null ? null : value.ToString();
        return s;
    }
}
