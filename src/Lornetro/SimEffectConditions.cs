namespace Lornetro
{
    // Expiry conditions an effect can be switched to while it runs.
    public static class SimEffectConditions
    {
        // No expiry of its own: the effect stays until something removes it.
        public const string NONE = SimEffectExpireType.Normal;
    }
}
