/*
 * Handlers that turn match and PvP replies into analytics events and keep analyticsData in step.
 * Most return at once on a null reply. A quest end reports its result, loot and revive count. A
 * PvP end sorts the result by the change in victory points and raises the saved counters and
 * highs. A PvP player-data reply overwrites the counters with the server's values. Only the
 * quest-end, PvP-end and player-data handlers call WriteSavedData.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.quest;
using online.common.services.itemtx;
using UnityEngine;

public partial class BlackcombAnalytics : MonoBehaviour
{
    /// <summary>
    /// The same call with no parameter dictionary.
    /// </summary>
    private void TrackEvent(string eventName, double value, string info)
    {
        TrackEvent(eventName, value, info, null);
    }

    /// <summary>
    /// Any quest type not listed, including campaign quests, is reported as the campaign mode.
    /// </summary>
    private string GetGameModeFromMatch(SimQuestDefinition quest)
    {
        switch (BlackcombQuestValidator.GetQuestType(quest))
        {
            case BlackcombQuestType.EventWorld:
                return BlackcombAnalyticsConstants.GameMode_Dungeon_LOL;
            case BlackcombQuestType.RegularDungeon:
                return BlackcombAnalyticsConstants.GameMode_Dungeon_BNW;
            case BlackcombQuestType.SecretLocation:
                return BlackcombAnalyticsConstants.GameMode_Quest_Skull;
            default:
                return BlackcombAnalyticsConstants.GameMode_Quest_Campaign;
        }
    }

    private void TrackMatchTeamCharacters(string gameMode, SimQuestDefinition quest, List<ItemInstanceDTO> characters)
    {
        // One event per team character, with its level as the value. Null entries and characters
        // whose definition is missing are skipped.
        foreach (ItemInstanceDTO character in characters)
        {
            if (character == null)
            {
                continue;
            }

            SimItemDefinition charDef = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)character.itemDef_id);
            if (charDef == null)
            {
                continue;
            }

            var eventParams = new Dictionary<string, object>
            {
                { EventParameters.ItemDefId, character.itemDef_id },
                { EventParameters.ItemName, charDef.name },
                { EventParameters.Rarity, charDef.starLevel },
                { EventParameters.Level, character.level },
                { EventParameters.QuestId, quest.id },
                { EventParameters.Type, gameMode }
            };
            TrackEvent(EventNames.MatchTeamCharacter, character.level, charDef.name, eventParams);
        }
    }

    void OnMatchEnd(object sender, OnMatchEnd args)
    {
        var resp = args.resp;
        if (resp == null)
        {
            return;
        }

        var sim = BlackcombServiceLocator.Get<BlackUnitySim>();
        // Anything that is not a local win is reported as Lost, including a draw, since
        // IsLocalPlayerWin is false on a draw.
        string result = sim.IsLocalPlayerWin() ? EventValues.Won : EventValues.Lost;
        SendBattleEvent(result, sim.SimManager.CurrentState.currentWave);

        SimQuestDefinition quest = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest;
        TrackEconomyEvent(resp.lootOutput, GetItemSourceFromSim(sim), quest);

        // The quest-end event is sent only when the match info carries a quest.
        if (quest != null)
        {
            var eventParams = new Dictionary<string, object>
            {
                { EventParameters.QuestId, quest.id },
                { EventParameters.Type, GetGameModeFromMatch(quest) },
                { EventParameters.Result, result },
                { EventParameters.Revives, numRevives }
            };
            TrackEvent(EventNames.QuestEnd, numRevives, quest.name, eventParams);
        }

        analyticsData.WriteSavedData();
    }

    void OnMatchRevive(object sender, OnMatchRevive args)
    {
        // Counted before the event is sent, so the first revive reports 1.
        numRevives++;

        var eventParams = new Dictionary<string, object>
        {
            { EventParameters.QuestId, args.questId },
            { EventParameters.Revives, numRevives }
        };
        TrackEvent(EventNames.Revive, numRevives, args.questId.ToString(), eventParams);
    }

    void OnPVPMatchStart(object sender, OnPVPMatchStart args)
    {
        var resp = args.resp;
        if (resp == null)
        {
            return;
        }

        // This handler does not call WriteSavedData, so the mode is stored on the next write.
        analyticsData.savedData.lastPlayedGameMode = EventValues.Battle;

        var eventParams = new Dictionary<string, object>
        {
            { EventParameters.Result, resp.result },
            { EventParameters.Division, analyticsData.playerPVPData.division },
            { EventParameters.VictoryPoints, analyticsData.playerPVPData.victoryPoints }
        };
        TrackEvent(EventNames.PvpMatchStart, 0, resp.result, eventParams);
    }

    void OnPVPMatchEnd(object sender, OnPVPMatchEnd args)
    {
        var resp = args.resp;
        if (resp == null || resp.result != online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8812))
        {
            return;
        }

        // Every reply that gets this far counts one attack. The result comes from the VP change:
        // old 120 and new 135 is Won, equal values are a Draw.
        var saved = analyticsData.savedData;
        string result;
        saved.pvpAttackTotal++;
        if (resp.newVP > resp.oldVP)
        {
            result = EventValues.Won;
            saved.pvpAttackWins++;
        }
        else if (resp.newVP < resp.oldVP)
        {
            result = EventValues.Lost;
            saved.pvpAttackLosses++;
        }
        else
        {
            result = EventValues.Draw;
            saved.pvpAttackDraws++;
        }

        var pvpData = analyticsData.playerPVPData;
        pvpData.division = resp.division;
        pvpData.victoryPoints = resp.newVP;
        pvpData.streakCount = resp.streakCount;
        // The highs only ever rise.
        saved.pvpHighestDivision = Math.Max(saved.pvpHighestDivision, resp.division);
        saved.pvpHighestVictoryPoints = Math.Max(saved.pvpHighestVictoryPoints, resp.newVP);

        TrackEconomyEvent(resp.lootOutput, BlackcombAnalyticsConstants.ItemSource_PVP_Battle);

        var eventParams = new Dictionary<string, object>
        {
            { EventParameters.Result, result },
            { EventParameters.Division, resp.division },
            { EventParameters.VictoryPoints, resp.newVP },
            { EventParameters.StreakCount, resp.streakCount }
        };
        // The event value is the signed VP change, for example 135 - 120 = 15; a loss gives a
        // negative value.
        TrackEvent(EventNames.PvpMatchEnd, resp.newVP - resp.oldVP, result, eventParams);

        analyticsData.WriteSavedData();
    }

    void OnPVPGetPlayerData(object sender, OnPVPGetPlayerData args)
    {
        var resp = args.resp;
        if (resp == null || resp.player == null)
        {
            return;
        }

        AsyncPVPPlayerDTO player = resp.player;
        var pvpData = analyticsData.playerPVPData;
        pvpData.rank = player.rank;
        pvpData.division = player.division;
        pvpData.victoryPoints = player.vp;

        var saved = analyticsData.savedData;
        // A lower rank is better, and 0 means none is stored yet. From 0, rank 40 is kept; then 25
        // replaces it; a later 60 leaves 25. A rank of 0 from the server is ignored.
        if (player.rank > 0 && (saved.pvpHighestRank == 0 || player.rank < saved.pvpHighestRank))
        {
            saved.pvpHighestRank = player.rank;
        }
        saved.pvpHighestDivision = Math.Max(saved.pvpHighestDivision, player.division);
        saved.pvpHighestVictoryPoints = Math.Max(saved.pvpHighestVictoryPoints, player.vp);
        // These overwrite the counters that OnPVPMatchEnd raises locally with the server's totals.
        saved.pvpAttackWins = player.attackWin;
        saved.pvpAttackTotal = player.attackTotal;
        saved.pvpDefendWins = player.defenceWin;
        saved.pvpDefendTotal = player.defenceTotal;

        analyticsData.WriteSavedData();
    }

    void OnPVPGetOpponents(object sender, OnPVPGetOpponents args)
    {
        var resp = args.resp;
        if (resp == null)
        {
            return;
        }

        // The streak is stored for every reply, but an event is sent only on a refresh.
        analyticsData.playerPVPData.streakCount = resp.streakCount;

        if (args.isRefresh)
        {
            var eventParams = new Dictionary<string, object>
            {
                { EventParameters.Result, resp.result },
                { EventParameters.StreakCount, resp.streakCount }
            };
            // The value is the number of opponents, or 0 when the list is null.
            TrackEvent(EventNames.PvpOpponentsRefreshed, resp.opponents != null ? resp.opponents.Count : 0, resp.result, eventParams);
        }
    }

    void OnPVPPeriodRewardsDisplayed(object sender, OnPVPPeriodRewardsDisplayed args)
    {
        var eventParams = new Dictionary<string, object>
        {
            { EventParameters.Division, analyticsData.playerPVPData.division },
            { EventParameters.VictoryPoints, analyticsData.playerPVPData.victoryPoints }
        };
        // The value is the reward tier. Division and VP are whatever was last stored, not taken
        // from this event.
        TrackEvent(EventNames.PvpPeriodRewards, args.rewardTier, string.Empty, eventParams);
    }
}
