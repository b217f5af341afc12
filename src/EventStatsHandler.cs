/*
 * Turns battle simulation events into counters and values on a StatsManager, with one override for
 * each kind of sim event. Most counters move only for events whose source is on the Team1 faction.
 * OnActionChosen records whether the most recently chosen action was a local Special, and
 * OnAgentDied reads that flag. A kill therefore counts as a special-move kill only if no other
 * action, by either team, was chosen in between. Timestamps are whole seconds of Unity's
 * Time.time.
 */
using Lornetro;

/// <summary>
/// Counts the battle's sim events into the stats that the objectives read. The local player is Team1.
/// </summary>
public class EventStatsHandler : SimEventListener
{
    private readonly StatsManager statsManager;
    private bool lastActionWasSpecial;

    public EventStatsHandler(StatsManager statsManager)
    {
        this.statsManager = statsManager;
    }

    /// <summary>
    /// An event with no source counts as not local.
    /// </summary>
    private static bool IsLocalTeam(BlackSimEvent simEvent)
    {
        return simEvent.source != null && simEvent.source.faction == FactionType.Team1;
    }

    public override void OnInitialWave(BlackSimEvent simEvent)
    {
        // Floor and then cast keeps whole seconds, so a Time.time of 12.7 stores 12.
        statsManager.SetStat(StatsManager.SimStatType.TimeStarted, (int)System.Math.Floor(UnityEngine.Time.time));
    }

    public override void OnAgentCreated(BlackSimEvent simEvent)
    {
        SimPlayerAgent agent = simEvent.source as SimPlayerAgent;
        // Primary agents are excluded, so only non-primary local agents count as allies created.
        if (agent != null && IsLocalTeam(simEvent) && !agent.isPrimaryAgent)
        {
            statsManager.IncrementStat(StatsManager.SimStatType.AlliesCreated);
        }
    }

    public override void OnActionChosen(BlackSimEvent simEvent)
    {
        SimPlayerAgent agent = simEvent.source as SimPlayerAgent;
        // The flag is cleared before any check, so an action by the other team, or one with no
        // current action, stops an earlier local Special from crediting the next kill.
        lastActionWasSpecial = false;
        if (agent == null || !IsLocalTeam(simEvent))
        {
            return;
        }
        SimActionBehaviour action = agent.currentAction;
        if (action == null)
        {
            return;
        }
        switch (action.actionCategory)
        {
            case SimActionCategory.Primary:
                statsManager.IncrementStat(StatsManager.SimStatType.BasicAbilitiesUsed);
                break;
            case SimActionCategory.Secondary:
                statsManager.IncrementStat(StatsManager.SimStatType.EnergyAbilitiesUsed);
                break;
            case SimActionCategory.Special:
                statsManager.IncrementStat(StatsManager.SimStatType.SpecialMoves);
                lastActionWasSpecial = true;
                break;
            case SimActionCategory.Skill:
                statsManager.IncrementStat(StatsManager.SimStatType.TalismanAbilitiesUsed);
                break;
        }
        // This is counted on top of the category counter, so one summoning Special raises both
        // SpecialMoves and SummonAbilitiesUsed.
        if (!string.IsNullOrEmpty(action.summonCharacter))
        {
            statsManager.IncrementStat(StatsManager.SimStatType.SummonAbilitiesUsed);
        }
    }

    public override void OnInteractionResulted(BlackSimEvent simEvent)
    {
        // iData[0] holds the interaction result, and the length check guards against an empty
        // array.
        if (IsLocalTeam(simEvent) && simEvent.iData != null && simEvent.iData.Length > 0 && simEvent.iData[0] == (int)InteractionResultType.PERFECT)
        {
            statsManager.IncrementStat(StatsManager.SimStatType.PerfectHits);
        }
    }

    public override void OnAgentDied(BlackSimEvent simEvent)
    {
        SimPlayerAgent agent = simEvent.source as SimPlayerAgent;
        // A local death never counts as an enemy kill; the death of a local primary agent adds
        // nothing.
        if (IsLocalTeam(simEvent))
        {
            if (agent == null || !agent.isPrimaryAgent)
            {
                statsManager.IncrementStat(StatsManager.SimStatType.AlliesKilled);
            }
            return;
        }
        statsManager.IncrementStat(StatsManager.SimStatType.EnemiesKilled);
        if (lastActionWasSpecial)
        {
            statsManager.IncrementStat(StatsManager.SimStatType.EnemiesKilledWithSpecial);
            // A boss kill also needs the dead source to be a SimPlayerAgent whose agentType is
            // Boss.
            if (agent != null && agent.agentType == SimAgentTypes.Boss)
            {
                statsManager.IncrementStat(StatsManager.SimStatType.BossesKilledWithSpecial);
            }
        }
    }

    public override void OnAgentRevive(BlackSimEvent simEvent)
    {
        // Revives are judged by the target's faction, not by the source's faction as elsewhere.
        if (simEvent.target != null && simEvent.target.faction == FactionType.Team1)
        {
            statsManager.IncrementStat(StatsManager.SimStatType.Revives);
        }
    }

    public override void OnTurnEnded(BlackSimEvent simEvent)
    {
        statsManager.IncrementStat(StatsManager.SimStatType.TotalTurnsTaken);
        // TotalTurnsTaken counts every turn end, but TurnsTaken counts only those whose iData[1]
        // equals Team1's value of zero.
        if (simEvent.iData != null && simEvent.iData.Length > 1 && simEvent.iData[1] == (int)FactionType.Team1)
        {
            statsManager.IncrementStat(StatsManager.SimStatType.TurnsTaken);
        }
    }

    public override void OnGameEnded(BlackSimEvent simEvent)
    {
        statsManager.SetStat(StatsManager.SimStatType.TimeEnded, (int)System.Math.Floor(UnityEngine.Time.time));
        statsManager.SetStat(StatsManager.SimStatType.BattleEnded, 1);
        // The value is taken from iData[3] only when the array has at least four entries.
        if (simEvent.iData != null && simEvent.iData.Length > 3)
        {
            statsManager.SetStat(StatsManager.SimStatType.WinHealthPercentage, simEvent.iData[3]);
        }
    }
}
