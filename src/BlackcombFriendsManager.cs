/// <summary>
/// The user meta keys that friends and troopers carry.
/// </summary>
public static class BlackcombFriendsManager
{
    public const string USER_META_HARDWARE = "hardware";
}
