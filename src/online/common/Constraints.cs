/*
 * Length bounds for user GUIDs, usernames, passwords and user group ids, each given as a Min and
 * Max pair.
 */
namespace online.common
{
    public static class Constraints
    {
        public const int MinUserGuidLength = 24;
        public const int MaxUserGuidLength = 64;
        public const int MinUsernameLength = 6;
        public const int MaxUsernameLength = 32;
        public const int MinPasswordLength = 6;
        public const int MaxPasswordLength = 32;
        public const int MinUserGroupIdLength = 1;
        public const int MaxUserGroupIdLength = 64;
    }
}
