/*
 * What a battle objective can count or measure, from abilities used to turns, seconds taken and
 * health left on a win.
 */
namespace Lornetro
{
    public enum SimObjectiveType
    {
        None,
        Invalid,
        UsedSpecialMove,
        PerfectHits,
        EnemiesKilledWithSpecial,
        UsedSummonAbility,
        UsedOnlyBasicAbility,
        SurvivedWithAllies,
        UsedBasicAbility,
        UsedEnergyAbility,
        UsedTalismanAbility,
        TurnsUsed,
        SecondsTaken,
        BossesKilledWithSpecial,
        HealthPercentageOnWin,
    }
}
