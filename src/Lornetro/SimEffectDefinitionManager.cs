namespace Lornetro
{
    public static class SimEffectDefinitionManager
    {
        // Status rules of a buff beyond SimEffectStatusRuleType: add to an equal condition already on the agent.
        public static class StatusRuleType
        {
            public const string APPEND_CONDITION = "AppendCondition";
        }
    }
}
