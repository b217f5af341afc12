// A unit's skill as the effects see it: the set-bonus member it belongs to (1 to 5, 0 for none) and each member's effect.
public class SkillData
{
    public class SetBonusEffect
    {
        public string Effect;
    }

    public int BandSkillSetIndexMember;
    public SetBonusEffect[] SetBonus;
}
