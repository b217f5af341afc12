using Lornetro;

// The conditions the battle's playback asks agents about, and how a revive event says it came about
// (the third value of an AgentRevived event).
public static class ConditionTypes
{
    public const string Stunned = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN;
    public const string Frozen = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE;
    public const string Hidden = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_RESURRECT;

    public const int Spared = 1;
    public const int Hunted = 2;
}
