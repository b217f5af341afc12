// The moments of an action that effects and the playback react to.
public static class ActionTriggerType
{
    public const string DamageSelf = "DamageSelf";
    public const string HealingSelf = "HealingSelf";
    public const string AfterDamageCalculated = "AfterDamageCalculated";
    public const string AfterSkillEnds = "AfterSkillEnds";
    public const string ArmorBarModifierUpdate = "ArmorBarModifierUpdate";
}
