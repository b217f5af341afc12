namespace Lornetro
{
    public static class SimEffectExpire
    {
        // No expiry override: the effect keeps its own expiry type.
        public const string NONE = SimBehaviourComponent.NoType;
    }
}
