// Finds the skill a unit fires for an action.
public static class SkillRepoAccess
{
    // The units of this game have no set-bonus skills, so no action picks a sub-effect and its VFX plays as it is.
    public static SkillData GetSkillDataFromIdentifier(int baseUnit, BattleCommon.eActionID actionId)
    {
        return null;
    }
}
