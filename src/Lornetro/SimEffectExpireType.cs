/*
 * Expiry type names as strings; SimEffectConditions.NONE reuses Normal, so the two compare equal.
 */
namespace Lornetro
{
    public static class SimEffectExpireType
    {
        public const string Normal = "Normal";
        public const string Duration = "Duration";
        public const string TurnStart = "TurnStart";
        public const string TurnEnd = "TurnEnd";
        public const string User = "User";
    }
}
