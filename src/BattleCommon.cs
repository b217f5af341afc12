public static class BattleCommon
{
    // A sim action's id, as the skill repository keys skills.
    public enum eActionID
    {
        NONE = -1,
    }
}
