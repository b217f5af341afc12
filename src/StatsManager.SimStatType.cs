public partial class StatsManager
{
    /// <summary>
    /// Values count from 0 in this order, so MAX equals 18, the number of members before it. A new
    /// member added before MAX keeps that true.
    /// </summary>
    public enum SimStatType
    {
        TotalTurnsTaken,
        TurnsTaken,
        AlliesCreated,
        AlliesKilled,
        EnemiesKilled,
        EnemiesKilledWithSpecial,
        BossesKilledWithSpecial,
        Revives,
        SpecialMoves,
        PerfectHits,
        BasicAbilitiesUsed,
        EnergyAbilitiesUsed,
        TalismanAbilitiesUsed,
        SummonAbilitiesUsed,
        TimeStarted,
        TimeEnded,
        BattleEnded,
        WinHealthPercentage,
        MAX,
    }
}
