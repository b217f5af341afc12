// Conditions that the battle's playback and interactions ask agents about.
public static class ConditionType
{
    public const string Freeze = Lornetro.SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE;
    public const string GrazeBonusForGoodResults = "GrazeBonusForGoodResults";
}
