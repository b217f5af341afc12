namespace Lornetro
{
    // Conditions that particular effects look for on an agent.
    public static class SimEffectId
    {
        public const string SHIELD_BREAKER = "ShieldBreaker";
        public const string DEAD_END = "DeadEnd";
        public const string DEAD_YIELD = "DeadYield";
    }
}
