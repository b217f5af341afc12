using Lornetro;

// The events a passive template can fire its effect bundles on.
public static class SimPassiveTriggerType
{
    public const string OnDamageRaw = SimBaseStatUtils.TRIGGER_ON_DAMAGE_RAW;
    public const string OnHealRaw = SimBaseStatUtils.TRIGGER_ON_HEAL_RAW;
    public const string OnDeathSelf = SimBaseStatUtils.TRIGGER_ON_DEATH_SELF;
    public const string OnDeathKill = SimBaseStatUtils.TRIGGER_ON_DEATH_KILL;
    public const string OnRevive = SimBaseStatUtils.TRIGGER_ON_REVIVE;
}
