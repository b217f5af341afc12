/*
 * Runs battle setup as coroutines. CreateScenario picks one of three scenario sources, hands the
 * result to SimManager.SetupScenario and clears isWaitingForScenarioData. After one frame it
 * builds the wave-0 arena and starts preloading. WaitingForPreload walks every formation of every
 * challenger, later waves included, one formation per frame. It then clears isPreloading and
 * starts waiting for the battle HUD.
 */
using System.Collections;
using blackcomb.common.services.players;
using blackcomb.common.versioning;
using Lornetro;
using UnityEngine;

public partial class BlackUnitySim
{
    /// <summary>
    /// Builds the battle from the match being started: a quest battle against the quest's waves, an
    /// async PvP battle against the target's defense team, or a real-time battle against the
    /// matched player. Then it preloads the agents' assets and waits for the HUD.
    /// </summary>
    private IEnumerator CreateScenario()
    {
        SimScenarioManager scenarioBuilder = new SimScenarioManager(GameLoader.DataManager);
        IDataVersionProvider dataVersions = BlackcombOnlineManager.Instance.DataVersionProvider;
        SimScenarioData scenarioData;

        // An online match takes priority over async PvP, even when async PvP is enabled.
        if (multiplayer.isOnline)
        {
            PlayerPartyRecord localParty = InventoryTools.BuildSimPlayer(false);
            scenarioData = scenarioBuilder.GenerateMultiplayerScenarioData(localParty, multiplayer.opponentPlayerParty, multiplayer.IsHost, dataVersions);
        }
        else if (IsAPVPEnabled)
        {
            APVPMatchManager apvp = Singleton<APVPMatchManager>.Instance;
            PlayerPartyRecord localParty = InventoryTools.BuildSimPlayer(true);
            // A defense test fights the player's own defense team instead of a fetched opponent.
            PlayerPartyRecord opponentParty = IsDefenseTest ? InventoryTools.BuildSimPlayer(apvp.DefenseTeam) : apvp.TargetOpponent.party;
            scenarioData = scenarioBuilder.GenerateAsyncMultiplayerScenarioData(localParty, opponentParty, true, dataVersions);
        }
        else
        {
            SimQuestDefinition quest = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest;
            scenarioData = scenarioBuilder.GenerateScenarioData(InventoryTools.BuildSimPlayer(false), quest.id, dataVersions);
            // Quest objectives are added only in the quest branch.
            simObjectiveManager.AddQuestObjectives(GameLoader.DataManager, quest.id);
        }

        SimManager.SetupScenario(scenarioData);
        isWaitingForScenarioData = false;
        // The flag is cleared a frame before the arena and preload steps run.
        yield return null;

        scenarioManager.UpdateBattleArena(this, 0);
        PreloadAssets(scenarioData);
    }

    private IEnumerator WaitingForPreload(SimScenarioData sd)
    {
        ScriptableObjectDatabase sod = Singleton<ScriptableObjectDatabase>.Instance;
        // Without the database, nothing is preloaded, but the flag is still cleared and the HUD
        // wait still starts.
        if (sod != null)
        {
            foreach (SimScenarioData.PlayerChallengerDef challengerDef in sd.challengerList)
            {
                foreach (SimScenarioData.BattleFormationDef formation in challengerDef.battleFormationList)
                {
                    PreloadAgentAssets(sod, formation);
                    // Yields once per formation, spreading the asset loading across frames.
                    yield return null;
                }
            }
        }

        isPreloading = false;
        StartCoroutine(WaitForBattleHud());
    }
}
