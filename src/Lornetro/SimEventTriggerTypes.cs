namespace Lornetro
{
    // Events passed to the effects of an agent.
    public static class SimEventTriggerTypes
    {
        public const string PreHealed = "PreHealed";
        public const string RECEIVE_DMG = "ReceiveDamage";
        public const string RECEIVE_STAT_MOD = "ReceiveStatModifier";
    }
}
