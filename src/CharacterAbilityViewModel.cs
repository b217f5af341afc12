/*
 * Builds an ability view model from an id and level, storing lock state and time period; the base
 * receives null.
 */
using Lornetro;
using GARLETOR;

public class CharacterAbilityViewModel : AbilityViewModel
{
    public CharacterAbilityViewModel(int abilityId, int level, bool isLocked = false, SimTimePeriods abilityPeriod = SimTimePeriods.Present) : base(abilityId, null)
    {
        this.IsLocked = isLocked;
        this.Level = level;
        this.AbilityPeriod = abilityPeriod;
    }
}
