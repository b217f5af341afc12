/*
 * Turns battle simulation events into timed visual playback: camera moves, animations, dialogs,
 * HUD changes, wave transitions and the end-of-battle sequence. Most public On... handlers take a
 * BlackSimEvent, build one of the private coroutines below and hand it to
 * eventPlaybackHandler.AddEventPlaybackSequence. Those coroutines pace themselves by yielding on
 * camera type, agent visual state, cut scene processing and fixed delays. At set points they call
 * unitySim.OnVisualsCompleted to hand control back to the simulation. State shared between calls
 * is the deadAgents list, the one-shot animationPlaybackAction, the boss visual found by BeginWave
 * and the coin flip countdown.
 */
using Lornetro;
using Lornetro.Events;
using LeanplumSDK;
using online.common.services.photon;
using GARLETOR;
using TalviNia;
using TalviNia.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.UI;

public class BattlePlaybackHandler
{
    #region PRIVATE VARIABLES
    private BlackUnitySim unitySim;
    private VisualManager visualManager;
    private GameplayScreen gameplayScreen;
    private InteractionManager interactionManager;
    private ScenarioManager scenarioManager;
    private AutoplayManager autoplayManager;
    private TimeManager timeManager;
    private GameplayInputManager inputManager;
    private EventPlaybackHandler eventPlaybackHandler;
    /// <summary>
    /// Set by OnAnimationAgentSwap to the acting faction's SwapPrimaryAnimation and consumed once
    /// by AgentTurnComplete, which invokes it, nulls it and waits 0.5 s; a second swap event before
    /// that point replaces the first.
    /// </summary>
    private Action animationPlaybackAction;
    /// <summary>
    /// Set by BeginWave to the visual of the last boss found among the opponent faction;
    /// IntroBossPresentation receives it and runs the boss intro only when it is non-null.
    /// </summary>
    private VisualPlayerAgent visualBossAgent;

    /// <summary>
    /// Filled by AgentDie, which adds each dying visual only once; AgentTurnComplete calls
    /// TriggerDeathFade on every entry, and ShowEnemiesDrop scans it for loot drops.
    /// </summary>
    private List<VisualPlayerAgent> deadAgents = new List<VisualPlayerAgent>();

    /// <summary>
    /// Seconds left for the PvP coin flip wait. PlayPVPCoinflipVFX counts it down and then sets it
    /// to 0, so every later call skips the wait because the loop needs a value above zero.
    /// </summary>
    private float coinFlipTimer = 2.5f;
    /// <summary>
    /// Single pause AgentTurnComplete takes when playback is still running before effects are
    /// updated.
    /// </summary>
    private const float LastPlaybackDelay = 0.5f;

    #endregion

    #region PUBLIC VARIABLES
    #endregion

    #region CONSTRUCTOR
    /// <summary>
    /// Resolves its eight collaborators once, at construction, so it keeps whichever instances were
    /// registered then. The given eventPlaybackHandler receives every coroutine this class builds.
    /// </summary>
    public BattlePlaybackHandler(EventPlaybackHandler eventPlaybackHandler)
    {
        unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
        visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
        gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
        interactionManager = GameplayServiceLocatorHelper.Get<InteractionManager>();
        scenarioManager = GameplayServiceLocatorHelper.Get<ScenarioManager>();
        autoplayManager = GameplayServiceLocatorHelper.Get<AutoplayManager>();
        timeManager = GameplayServiceLocatorHelper.Get<TimeManager>();
        inputManager = GameplayServiceLocatorHelper.Get<GameplayInputManager>();
        this.eventPlaybackHandler = eventPlaybackHandler;
    }
    #endregion

    #region MONO FUNCTIONS
    #endregion

    #region PRIVATE FUNCTIONS

    /// <summary>
    /// Reads unitySim's flag on each access instead of caching it.
    /// </summary>
    private bool IsAPVP
    {
        get
        {
            return unitySim.IsAPVPEnabled;
        }
    }

    /// <summary>
    /// Looks up each of the challenger's sim agents by object id. Ids whose visual is not a
    /// VisualPlayerAgent give null from the as-cast and are skipped.
    /// </summary>
    private void UpdateTargetSelectable(SimPlayerChallenger spc)
    {
        for (int i = 0; i < spc.playerAgents.Count; ++i)
        {
            var vpa = visualManager.GetVisualObject(spc.playerAgents[i].GetObjectId()) as VisualPlayerAgent;
            if (vpa != null)
            {
                gameplayScreen.UpdateTargetSelectable(vpa);
            }
        }
    }

    #endregion

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// Prepares the HUD and selection for the turn whose id OnTurnPrepare passes from the event
    /// payload. The order matters: camera, readiness waits, PvP intro buffs, default autoplay, then
    /// selection. This way the HUD is only enabled once the main camera and visuals are ready.
    /// </summary>
    public IEnumerator TurnPrepare( int playerTurn )
    {
        inputManager.Reset();

        // The rejoin transition is triggered only when another camera is active, so it is not
        // replayed on every turn.
        if (CameraManager.Instance.currentCameraType != CameraTypes.Main)
        {
            CameraManager.Instance.SetActiveCamera( CameraTypes.Main, CameraTypes.NONE, null, null, true );
            CameraManager.Instance.ApplyMainCameraCustomOffsets();
            CameraManager.Instance.triggerMainCamTransition(null, (int)Animation.ANI.MAINCAM_REJOIN_BATTLE);
        }

        // Yields frame by frame until the camera reports Main, logging each frame; the turn setup
        // below does not run until then.
        while ( CameraManager.Instance.currentCameraType != CameraTypes.Main )
        {
            OnScreenDebugLog.Log("Turn Prepared", OnScreenDebugLog.Channel.Default);
            yield return null;
        }

        while (!VisualManager.IsReady())
        {
            yield return null;
        }

        // On the first agent turn of an APVP round (agentTurnCounter 0), plays the intro buff on
        // one side's living agents. That is the player faction when teamTurnCounter is 0 and the
        // opponent faction otherwise. It then holds 1.5 s before the rest of setup.
        if (IsAPVP && unitySim.SimManager.ActiveState.matchReferee.agentTurnCounter == 0)
        {
            if (unitySim.SimManager.CurrentState.matchReferee.teamTurnCounter == 0)
            {
                var aliveAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetPlayerFaction());
                for (int i = 0; i < aliveAgents.Count; ++i)
                {
                    var v = visualManager.GetVisualObject(aliveAgents[i].GetObjectId()) as VisualPlayerAgent;
                    v.IntroBuff(); 
                }
            }
            else
            {
                var aliveAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetOpponentFaction());
                for (int i = 0; i < aliveAgents.Count; ++i)
                {
                    var v = visualManager.GetVisualObject(aliveAgents[i].GetObjectId()) as VisualPlayerAgent;
                    v.IntroBuff();
                }
            }

            yield return new WaitForSeconds(1.5f);
        }
        // BeginWave sets waveInitializing, so only the first TurnPrepare of each wave applies the
        // default autoplay state to the manager and the settings widget. Clearing the flag leaves
        // autoplay as it is for the later turns of that wave.
        if (autoplayManager.waveInitializing)
        {
           
            autoplayManager.ChangeState( AutoplayManager.IsAutoplayOnByDefault() );
            gameplayScreen._settingsWidget.SetAutoPlayEffect(AutoplayManager.IsAutoplayOnByDefault());
            autoplayManager.waveInitializing = false;
        }

        gameplayScreen.SetCurrentChallengerId( playerTurn );

        // HUD and selection update only when this client controls the turn, the challenger still
        // has a turn, and the Team2 challenger is alive. For example, once every Team2 agent is
        // dead, neither the HUD nor the target is refreshed.
        if ( unitySim.IsPlayerControl( playerTurn ) && unitySim.SimManager.GetPlayerChallenger( playerTurn ).HasTurn() &&
                unitySim.GetPlayerChallengerByFaction(FactionType.Team2).IsAlive())
        {
            // Update the HUD ui
            gameplayScreen.EnableHudUI( playerTurn, false, true );
            
            // Update local agent selection
            unitySim.SelectNextPlayerAgent( playerTurn );

            // Update opponent target
            unitySim.SelectNextOpponentTarget( playerTurn );
            UpdateTargetSelectable(unitySim.SimManager.GetPlayerChallenger(playerTurn));
        }

        // Info bars are turned back on only when Team2 is alive, the bars are currently off and
        // the active camera's definition does not ask to hide health bars.
        if (unitySim.GetPlayerChallengerByFaction(FactionType.Team2).IsAlive() && !visualManager.infoBarsEnabled && !CameraManager.Instance.currentCamera.GetComponent<CameraDefinition>().hideHealthBars )
        {
            visualManager.ToggleAllInfoBars(true);
        }

        // The turn number goes to the tutorial system as a string, for example "1".
        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TURN_START, playerTurn.ToString());

        // Update Turn Counter
        eventPlaybackHandler.UpdateTurnCounter();

        yield return null;
    }

    /// <summary>
    /// Runs after an agent's action; iData[0] holds the acting challenger id. It settles arena end
    /// state and waits on every living agent's animation and dying state, running health-bracket
    /// dialogs along the way. Next it checks objectives, drains remaining playbacks, runs a pending
    /// swap animation, clears the trigger lock, restores the HUD and, unless the wave ended,
    /// returns control to the sim. Every step is gated on the previous waits, so the sim does not
    /// advance while visuals still play.
    /// </summary>
    private IEnumerator AgentTurnComplete(BlackSimEvent simEvent)
    {
        // Start time used only to show elapsed seconds in the debug log while waiting.
        float s = Time.time;
        if (unitySim.CurrentBattleArena != null)
        {
            // IsTeamAlive counts Hidden agents as alive, so a team whose remaining agents are all
            // hidden does not end the arena. The two checks are independent, so each side is
            // tested even when the other has lost.
            bool enemyTeamAlive = IsTeamAlive(unitySim.GetOpponentPlayerChallenger());
            if (!enemyTeamAlive)
            {
                unitySim.CurrentBattleArena.OnEndGame(true);
            }
             
            bool playerTeamAlive = IsTeamAlive(unitySim.GetLocalPlayerChallenger());
            if (!playerTeamAlive)
            {
                unitySim.CurrentBattleArena.OnEndGame(false);
            }
        }
        int challengerId = simEvent.iData[0];
        var dialogManager = ServiceLocator.Get<BattleDialogManager>();

        var livingAgents = unitySim.SimManager.GetLivingCharacters();
        for (int i = 0; i < livingAgents.Count; ++i)
        {
            var vpa = visualManager.GetVisualObject(livingAgents[i].GetObjectId()) as VisualPlayerAgent;
            // Target selectability is refreshed only when the finished turn belongs to the player
            // faction.
            if (unitySim.IsPlayerFaction(challengerId))
            {
                gameplayScreen.UpdateTargetSelectable(vpa);
            }

            // Wait for any visual events to finish
            while (vpa.IsAnimating())
            {
                OnScreenDebugLog.Log("waiting for animation..." + (Time.time - s), OnScreenDebugLog.Channel.Default);
                yield return null;
            }

            // Wait for agent to leave the dying state
            while (vpa.IsInVisualState((int)VisualPlayerAgent.VisualState.Dying))
            {
                OnScreenDebugLog.Log("waiting for idle...", OnScreenDebugLog.Channel.Default);
                yield return null;
            }
            // Bosses trigger the health-bracket dialog with their current health percent as a
            // string. The info bar state is captured before the dialog and restored after the cut
            // scene ends, but only when the bars were on beforehand.
            if (vpa.simObject.agentType == SimAgentTypes.Boss)
            {
                var tempDialogToggle = visualManager.infoBarsEnabled;
                bool dialogHasShown = dialogManager.TriggerDialog("enemyHealthBrackets", vpa.simObject.CurrentHealthPointPercent.ToString());
                if (dialogHasShown)
                {
                    while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
                    {
                        yield return null;
                    }
                    if (tempDialogToggle)
                        visualManager.ToggleAllInfoBars(true);
                }
                // A boss at or below 0 percent health also triggers the defeat dialog, with the
                // same cut scene wait and info bar restore.
                if (vpa.simObject.CurrentHealthPointPercent <= 0)
                {
                    dialogHasShown = dialogManager.TriggerDialog("bossDefeated");
                    if (dialogHasShown)
                    {
                        while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
                        {
                            yield return null;
                        }
                        if (tempDialogToggle)
                            visualManager.ToggleAllInfoBars(true);
                    }
                }
            }
            // Regular agents of the local faction get the friendly health-bracket dialog. The cut
            // scene wait runs whether or not a dialog started, and info bars are not restored on
            // this path.
            if (vpa.simObject.agentType == SimAgentTypes.Regular && 
                vpa.simObject.faction == unitySim.GetLocalPlayerFaction())
            {
                dialogManager.TriggerDialog("friendlyHealthBrackets", vpa.simObject.CurrentHealthPointPercent.ToString());
                while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
                {
                    yield return null;
                }
            }
        }

        dialogManager.TryTriggerCustomDialog();

        while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
        {
            yield return null;
        }

        // Update objectives.
        List<SimObjectiveManager.TrackedObjective> completedObjectives = unitySim.simObjectiveManager.CheckActiveObjectivesCompletion(false);
        gameplayScreen.HandleObjectiveChanges(completedObjectives);

        // Wait for any remaining playbacks
        if (!eventPlaybackHandler.HasFinishedPlayback())
        {
            yield return new WaitForSeconds(LastPlaybackDelay);
        }

        // Update Effects
        eventPlaybackHandler.UpdateEffects();
        // Trigger Remaining Playbacks
        eventPlaybackHandler.TriggerRemainingPlaybacks();

        // Wait for any remaining playbacks
        while (!eventPlaybackHandler.HasFinishedPlayback())
        {
            yield return null;
        }

        var currentChallenger = unitySim.SimManager.GetPlayerChallenger(simEvent.iData[0]);

        // Read after all playbacks have finished. It decides whether the HUD comes back for this
        // challenger and whether an extra 0.5 s pause is taken below.
        bool againShow = currentChallenger.HasTurn();

        yield return new WaitForSeconds(0.125f);

        // Runs a swap animation stored by OnAnimationAgentSwap exactly once and clears it so the
        // next turn does not repeat it.
        if ((animationPlaybackAction) != null)
        {
            animationPlaybackAction();
            animationPlaybackAction = null;

            yield return new WaitForSeconds(0.5f);
        }

        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.AGENT_TURN_COMPLETE, string.Empty);

        if (!againShow)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Wait for any animating agents
        var clearLockAgain = false;
        // Second pass over the same living-agent list taken at the start of the coroutine. An
        // agent feigning death is waited on until it enters MoveBack or MoveForward, and any such
        // wait adds 0.25 s before the lock is released. Stunned and Frozen debuffs are applied to
        // the visuals here, after all animations have settled.
        for (int i = 0; i < livingAgents.Count; ++i)
        {
            var vpa = visualManager.GetVisualObject(livingAgents[i].GetObjectId()) as VisualPlayerAgent;
            if (vpa.isFeigningDeath)
            {
                while (!vpa.IsInVisualState((int)VisualPlayerAgent.VisualState.MoveBack) && !vpa.IsInVisualState((int)VisualPlayerAgent.VisualState.MoveForward))
                {
                    clearLockAgain = true;
                    yield return null;
                }
            }

            if(vpa.simObject.HasConditionDebuff(ConditionTypes.Stunned))
            {
                vpa.characterAnimator.SetStun(true);
            }

            if(vpa.simObject.HasConditionDebuff(ConditionTypes.Frozen))
            {
                vpa.SetPendingConditionFreeze();
            }
        }

        if (clearLockAgain)
        {
            yield return new WaitForSeconds(0.25f);
        }

        // Release the challenger from the trigger lock
        unitySim.SimManager.ClearAllChallengerTriggerLock();

        // Update the HUD UI
        RefereeUpdateEventPayload updatePayload = simEvent.payload as RefereeUpdateEventPayload;
        // The HUD returns only for a player-controlled challenger that still has a turn, in a wave
        // that has not ended.
        if (unitySim.IsPlayerControl(challengerId) && againShow && !updatePayload.log.waveEnded)
        {
            gameplayScreen.EnableHudUI(challengerId, false, false);
            unitySim.SelectNextPlayerAgent(challengerId);

            gameplayScreen.InitializePlayersInfo();
        }

        // When the wave ended, control is not returned here; BeginWave makes that call for the
        // next wave unless a replay is active.
        if (!updatePayload.log.waveEnded)
        {
            unitySim.OnVisualsCompleted();
        }

        // Every visual in deadAgents is asked to fade at the end of each agent turn.
        for (int i = 0; i < deadAgents.Count; ++i)
        {
            deadAgents[i].TriggerDeathFade();
        }

        yield return null;
    }

    /// <summary>
    /// Yields a single frame; OnTurnEnded still submits it as a playback sequence of its own.
    /// </summary>
    private IEnumerator TurnEnded( BlackSimEvent simEvent )
    {
        yield return null;
    }

    /// <summary>
    /// Started with unitySim.StartCoroutine and not awaited, so several agents can run in or out
    /// with staggered delays while the caller continues.
    /// </summary>
    private IEnumerator PlayRunInOutWithDelay(VisualPlayerAgent vpa, bool isRunIn, float delay)
    {
        yield return new WaitForSeconds(delay);
        vpa.PlayRunInOut(isRunIn);
    }

    /// <summary>
    /// Closes a wave. It hides the HUD and collects loot, waits for cut scenes and runs the player
    /// agents out. It may then play the boss soul drop, zoom and fade to black, and finally removes
    /// agents, info bars and VFX before the next BeginWave.
    /// </summary>
    private IEnumerator ClearWave()
    {
        // UI Update
        gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.AllHUD, false);
        gameplayScreen.DisableHudUI(true, false, true);
        gameplayScreen.ShowMenuBtn(false, true);

        // Loot collection is started after 0.75 s only when it is not already in progress.
        if (!visualManager.collectingAllLoot)
        {
            yield return new WaitForSeconds(0.75f);
            visualManager.TriggerCollectAllLootDrops();
        }

        while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
        {
            yield return null;
        }

        var playerAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetPlayerFaction());
        // Hide player agents
        for (int i = 0; i < playerAgents.Count; ++i)
        {
            var vpa = visualManager.GetVisualObject(playerAgents[i].GetObjectId()) as VisualPlayerAgent;

            // The center agent leaves at once and the others 0.2 s later; these run alongside this
            // coroutine rather than being awaited.
            if (vpa.slotId == (int)VisualManager.SLOT.CENTER)
            {
                unitySim.StartCoroutine(PlayRunInOutWithDelay(vpa, false, 0));
            }
            else
            {
                unitySim.StartCoroutine(PlayRunInOutWithDelay(vpa, false, 0.2f));
            }
        }
        var questId = unitySim.SimManager.GetQuestId();
        if (questId > 0)
        {
            SimQuestDefinition questDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
            // The quest battle index is the sim's current wave minus one; for example,
            // GetCurrentWave() returning 2 reads QuestBattles[1].
            int currentWave = unitySim.SimManager.GetCurrentWave() - 1;
            // The soul drop runs only for quest battles flagged for it, and only while
            // startQuestCleared is false. ShowEnemiesDrop(true) considers bosses alone, and the 6
            // s hold happens only when one of them dropped.
            if (questDef.QuestBattles[currentWave].hasSoulDropCinematic && !BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared)
            {
                if (ShowEnemiesDrop(true))
                {
                    yield return new WaitForSeconds(6.0f);
                }
            }
        }

        // Zoom starts, then 1 s plus an awaited 0.25 s fade to black hide the cleanup that
        // follows.
        CameraManager.Instance.triggerMainCamTransition(null, (int)Animation.ANI.MAINCAM_ZOOM_CLEARWAVE);
        yield return new WaitForSeconds(1.0f);
        yield return unitySim.StartCoroutine(gameplayScreen.FadeToBlack(0.25f));

        visualManager.CleanUpAgents();

        // Update Effects
        eventPlaybackHandler.UpdateEffects();

        //stop all visual vfx
        var deadAgentsBody = unitySim.SimManager.GetCharacters();
        for (int i = 0; i < deadAgentsBody.Count; ++i)
        {
            var agent = visualManager.GetVisualObject(deadAgentsBody[i].GetObjectId()) as VisualPlayerAgent;
            gameplayScreen.RemoveInfoBar(agent);
            agent.DeactivateVFX();
        }
        gameplayScreen.ClearTargetSelectable();

        gameplayScreen.DespawnKickers();
        yield break;
    }
    /// <summary>
    /// Returns true at the first agent that is alive or Hidden and false otherwise, including for a
    /// challenger with no agents.
    /// </summary>
    private bool IsTeamAlive(SimPlayerChallenger challenger)
    {
        for (int i = 0; i < challenger.playerAgents.Count; i++)
        {
            SimPlayerAgent agent = challenger.playerAgents[i];
            if (agent.isAlive || agent.HasCondition(ConditionTypes.Hidden))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Sets the status label for the current wave; the sim's wave counter starts at 0, so 0 becomes
    /// "Wave 1 of N". Multiplayer and APVP battles show the co-op label. A quest battle shows the
    /// boss label when its battle has a boss, and otherwise the quest name with the wave text. When
    /// questId is 0 or less, no label is set here.
    /// </summary>
    public void ShowWaveInfo()
    {
        var questId = unitySim.SimManager.GetQuestId();
        var wave = unitySim.SimManager.GetCurrentWave() + 1; //current wave starts at 0
        var totalWaves = unitySim.SimManager.GetTotalWaves();
        if (unitySim.IsMultiplayer || unitySim.IsAPVPEnabled)
        {
            gameplayScreen.SetGameStatusLabel(TalviNia.LocManager.Instance.GetLocString("statusLabel_CoOp"), string.Empty);
        }
        else
        {
            var locKey = "miscNoQuest";

            if (questId > 0)
            {
                SimQuestDefinition questDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
                if (questDef != null)
                {
                    locKey = questDef.name;
                }
                // wave - 1 equals GetCurrentWave(); with GetCurrentWave() at 2, wave is 3 and
                // QuestBattles[2] is read.
                if (questDef.QuestBattles[wave - 1].hasBoss)
                {
                    gameplayScreen.SetGameStatusLabel(TalviNia.LocManager.Instance.GetLocString("queststatus_boss"), string.Empty);
                }
                else
                {
                    gameplayScreen.SetGameStatusLabel(TalviNia.LocManager.Instance.GetLocString(locKey), string.Format("Wave {0} of {1}", wave, totalWaves));
                }
            }

        }
    }


    /// <summary>
    /// Sets up and presents a wave; OnInitialWave and OnBeginNextWave both submit it. Agents are
    /// initialized hidden, the camera and intro are chosen by wave number and mode, and then agents
    /// are revealed. The boss intro and coin flip follow. Control is returned to the sim and
    /// dialogs are awaited before the HUD and input are restored. introIsProcessing is true for the
    /// whole sequence up to the intro's end.
    /// </summary>
    private IEnumerator BeginWave(BlackSimEvent simEvent)
    {
        visualManager.introIsProcessing = true;
        gameplayScreen.DisableHudUI(true, false, true);
        int challengerId = simEvent.payload.id;

        // Reset here and passed to PlaybackInfoKickerInvokes at the end of the wave setup.
        eventPlaybackHandler.AgentPlaybackHandler.currentAnimationTriggerId = 0;

        visualManager.ToggleAllInfoBars(false);
        gameplayScreen.ShowMenuBtn(true, false);
        // The speed and autoplay buttons are hidden during replays.
        gameplayScreen.ShowSpeed2xButton(!unitySim.IsReplayActive);
        gameplayScreen.ShowAutoPlayBtn(!unitySim.IsReplayActive);

        int wave = unitySim.SimManager.GetCurrentWave() + 1;
        int totalWaves = unitySim.SimManager.GetTotalWaves();


        // Makes the next TurnPrepare apply the default autoplay state. When the
        // "friendlyAutoPlayDisabled" dialog exists, autoplay is switched off and the wave's
        // starting autoplay state is set to false.
        autoplayManager.waveInitializing = true;
        if (ServiceLocator.Get<BattleDialogManager>().IsDialog("friendlyAutoPlayDisabled"))
        {
            gameplayScreen._settingsWidget.SetAutoPlayEffect(false);
            autoplayManager.WaveInitializingAutoplayState = false;
            autoplayManager.ChangeState(false);
        }

        

        // The arena must match the current wave before PositionAgents places the visuals in it.
        scenarioManager.UpdateBattleArena(unitySim, unitySim.SimManager.GetCurrentWave());
        visualManager.PositionAgents();

        List<SimPlayerAgent> agents = unitySim.SimManager.GetLivingCharacters();
        VisualPlayerAgent vpa = null;

        // Each living agent's Initialize is awaited in turn; the agent gets an info bar and is
        // then deactivated until the reveal loop further down.
        for (int i = 0; i < agents.Count; ++i)
        {
            vpa = visualManager.GetVisualObject(agents[i].GetObjectId()) as VisualPlayerAgent;

            yield return unitySim.StartCoroutine(vpa.Initialize());

            gameplayScreen.AddInfoBar(vpa);

            vpa.gameObject.SetActive(false);
        }

        // The offset override is cleared each wave and set again only for a boss carrying an
        // IntroOverride component while startQuestCleared is false.
        CameraManager.Instance.offsetOverride = false;

        List<SimPlayerAgent> allAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetOpponentFaction(), true, true);
        bool tutorialRun = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared;
        for (int i = 0; i < allAgents.Count; ++i)
        {
            if (allAgents[i].agentType == SimAgentTypes.Boss)
            {
                visualBossAgent = visualManager.GetVisualObject(allAgents[i].GetObjectId()) as VisualPlayerAgent;

                // The bool cast uses Unity's object-to-bool conversion, which is true when the
                // component exists.
                if ((bool)visualBossAgent.GetComponent<IntroOverride>() && !tutorialRun)
                {
                    CameraManager.Instance.offsetOverride = true;
                }
            }
        }
        yield return unitySim.StartCoroutine(SceneTransitioner.Instance.CleanupMemory(true));

        // UI Updates
        if (wave > 1)
        {
            CameraManager.Instance.SetActiveCamera(CameraTypes.Main, CameraTypes.NONE, null, null, true);
            CameraManager.Instance.ApplyMainCameraCustomOffsets();
            CameraManager.Instance.triggerMainCamTransition(null, (int)Animation.ANI.MAINCAM_REJOIN_BATTLE);
        }
        else
        {
            if (IsAPVP)
            {
                // The arena name picks the APVP intro camera. A non-empty "PVPArenaOverride"
                // Leanplum variable replaces it, and a name containing "Mayan" selects the Mayan
                // intro.
                var mapName = scenarioManager.CurrentBattleArena.name;
				ILeanplumVariable mapOverride;		
				if (LeanplumManager.variables.TryGetValue("PVPArenaOverride", out mapOverride))
					{
					if (!string.IsNullOrEmpty(mapOverride.valueString))
						{
						mapName = mapOverride.valueString;
						}
					}
                if (mapName.Contains("Mayan"))
                {
                    CameraManager.Instance.SetActiveCamera(CameraTypes.APVP_Intro_Mayan_01);
                }
                else
                {
                    CameraManager.Instance.SetActiveCamera(CameraTypes.APVP_Intro_01);
                }
                yield return unitySim.StartCoroutine(gameplayScreen.FadeFromBlack(0.25f));
            }
            else
            {
                CameraManager.Instance.SetActiveCamera(CameraTypes.Intro_allies_02);
                yield return unitySim.StartCoroutine(gameplayScreen.FadeFromBlack(0.25f));
            }
        }

        // On the first wave, non-APVP player agents each get an intro presentation, started
        // together and not awaited. On later waves the player agents run in, center first and the
        // others after 0.2 s.
        if (wave <= 1)
        {
            gameplayScreen.ClearLoadingScreen();

            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.INTRO_START, wave.ToString());

            if (!IsAPVP)
            {
                var playerAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetPlayerFaction());
                // Slot visually slot front agents
                for (int i = 0; i < playerAgents.Count; ++i)
                {
                    var pa = visualManager.GetVisualObject(playerAgents[i].GetObjectId()) as VisualPlayerAgent;
                    unitySim.StartCoroutine(IntroCharacterPresentation(pa));
                }
            }
        }
        else
        {
            var playerAgents = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetPlayerFaction());
            // Show player agents
            for (int i = 0; i < playerAgents.Count; ++i)
            {
                var pa = visualManager.GetVisualObject(playerAgents[i].GetObjectId()) as VisualPlayerAgent;

                if (pa.slotId == (int)VisualManager.SLOT.CENTER)
                {
                    unitySim.StartCoroutine(PlayRunInOutWithDelay(pa, true, 0));
                }
                else
                {
                    unitySim.StartCoroutine(PlayRunInOutWithDelay(pa, true, 0.2f));
                }
            }
        }

        // Only agents whose sim object is visible are reactivated; invisible ones stay inactive.
        for (int i = 0; i < agents.Count; ++i)
        {
            var agent = visualManager.GetVisualObject(agents[i].GetObjectId()) as VisualPlayerAgent;

            if (agents[i].isVisible)
            {
                agent.gameObject.SetActive(true);
            }
        }

        // Picks an initial opponent target for challenger 0 while the pickers stay hidden during
        // the intro.
        unitySim.SelectNextOpponentTarget(0);
        gameplayScreen.ShowTargetPickers(false);
        yield return unitySim.StartCoroutine(IntroBossPresentation(agents, visualBossAgent));

        ServiceLocator.Get<TimeManager>().OnStartGame(unitySim.IsAutoplay);
        // The coin flip step runs for every wave, but after the first full countdown it skips
        // straight to the arena callback (see coinFlipTimer).
        yield return unitySim.StartCoroutine(PlayPVPCoinflipVFX());

        CameraManager.Instance.AllowSkipIntro();

        if (unitySim.IsAutoplay)
        {
            OnScreenDebugLog.Log("autoplay intro delay", OnScreenDebugLog.Channel.Default);
            yield return new WaitForSeconds(0.5f);
        }

        // In APVP, when the opponent (turn 1) moves first, a further 3.5 s is added after the
        // intro.
        if (IsAPVP && unitySim.SimManager.GetPlayerTurn() == 1)
        {
            OnScreenDebugLog.Log("pvp opponent first turn delay", OnScreenDebugLog.Channel.Default);
            yield return new WaitForSeconds(3.5f);
        }

        // Control returns to the sim here unless a replay is active. In autoplay a second call
        // follows once the intro dialogs and letterbox have ended.
        if (!unitySim.IsReplayActive)
        {
            unitySim.OnVisualsCompleted();
        }

        while (CameraManager.Instance.currentCameraType != CameraTypes.Main)
        {
            yield return null;
        }

        CameraManager.Instance.ApplyMainCameraCustomOffsets();
        gameplayScreen.UpdateInfoBars(SimTimePeriods.Past);

        bool introDialogShown = ServiceLocator.Get<BattleDialogManager>().TriggerDialog("battleIntro");
        if (introDialogShown)
        {
            gameplayScreen.ShowMenuBtn(false, true);
        }

        var cutSceneManager = ServiceLocator.Get<CutSceneManager>();
        // Waits for both the cut scene and the letterbox, so the HUD below does not appear under a
        // running intro dialog.
        while ((cutSceneManager != null && cutSceneManager.IsProcessing) || gameplayScreen.IsLetterBoxActive())
        {
            yield return null;
        }

        // In APVP the HUD override is lifted but EnableHudUI is not called; TurnPrepare enables it
        // for the controlled turn.
        gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.AllHUD, true);
        if (!IsAPVP)
        {
            gameplayScreen.EnableHudUI(challengerId, false, false);
        }

        if (unitySim.IsAutoplay)
        {
            unitySim.OnVisualsCompleted();
        }

        CameraManager.Instance.OnMainCameraReturn(2);
        if (!unitySim.IsReplayActive)
        {
            gameplayScreen.ShowTargetPickers(true);
        }

        visualManager.introIsProcessing = false;
        visualManager.ToggleAllInfoBars(true);

        // Returns true when the "battleStart" dialog started; only then is the cut scene and
        // letterbox wait repeated.
        if (ServiceLocator.Get<BattleDialogManager>().TriggerDialog("battleStart"))
        {
            cutSceneManager = ServiceLocator.Get<CutSceneManager>();
            while ((cutSceneManager != null && cutSceneManager.IsProcessing) || gameplayScreen.IsLetterBoxActive())
            {
                yield return null;
            }
        }

        visualManager.ForceAdjustPanels();
        gameplayScreen.InitializePlayersInfo();
        gameplayScreen.Swapper.ResetAlert();
        inputManager.Reset();

        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.BATTLE_START, wave.ToString());
        eventPlaybackHandler.AgentPlaybackHandler.PlaybackInfoKickerInvokes(eventPlaybackHandler.AgentPlaybackHandler.currentAnimationTriggerId, false);

        // On the last wave a measurement object is created; OnGameEnded stops it and reports the
        // result with the quest id.
        if (wave == totalWaves)
        {
            GameObject fpsObject = new GameObject("FPSMeasurement");
            fpsObject.AddComponent<FPSMeasurement>();
        }

        yield return null;
    }

    /// <summary>
    /// Counts coinFlipTimer down by each frame's delta time while APVP and the camera intro are
    /// active. For example, 2.5 s at 60 fps is about 150 frames. The timer is then forced to 0, so
    /// the check after it always passes. The arena's first-turn callback is reached in every
    /// battle, with true when the player turn is 0.
    /// </summary>
    private IEnumerator PlayPVPCoinflipVFX()
    {

        while (IsAPVP && (CameraManager.Instance.introActive && coinFlipTimer > 0.0f))
        {
            coinFlipTimer = coinFlipTimer - Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        coinFlipTimer = 0.0f;
        if (coinFlipTimer <= 0.0f)
        {
            if (unitySim.SimManager.GetPlayerTurn() == 0)
            {
                unitySim.CurrentBattleArena.OnPvpFirstTurn(true);
            }
            else
            {
                unitySim.CurrentBattleArena.OnPvpFirstTurn(false);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Moves winners in the left, right and center slots to fixed local positions and yaw angles
    /// facing the victory camera. Agents in any other slot keep their transform; every winner plays
    /// the victory animation.
    /// </summary>
    private void PlayVictoryForFaction(FactionType winningFaction)
    {
        var winners = unitySim.SimManager.GetLivingCharactersOfFaction(winningFaction);
        for (int i = 0; i < winners.Count; i++)
        {

            VisualPlayerAgent winner = visualManager.GetVisualObject(winners[i].GetObjectId()) as VisualPlayerAgent;

            switch (winner.slotId)
            {
                case (int)VisualManager.SLOT.LEFT:
                    winner.transform.localPosition = new Vector3(20.6f, 0, -4.0f);
                    winner.transform.localEulerAngles = new Vector3(0, -117f, 0);
                    break;
                case (int)VisualManager.SLOT.RIGHT:
                    winner.transform.localPosition = new Vector3(18.19f, 0, -0.63f);
                    winner.transform.localEulerAngles = new Vector3(0, -132, 0);

                    break;
                case (int)VisualManager.SLOT.CENTER:
                    winner.transform.localPosition = new Vector3(22.28f, 0, -5.6f);
                    winner.transform.localEulerAngles = new Vector3(0, -132.5f, 0);
                    break;
                default:
                    break;
            }

            winner.PlayVictoryAnim();
        }
    }

    /// <summary>
    /// Checks only the player faction and stops at the first agent still animating.
    /// </summary>
    private bool IsFinishedVictoryAnimations()
    {
        bool finished = true;

        var winningPlayers = unitySim.SimManager.GetLivingCharactersOfFaction(unitySim.SimManager.GetPlayerFaction());
        for (int i = 0; i < winningPlayers.Count; i++)
        {
            VisualPlayerAgent vpa = visualManager.GetVisualObject(winningPlayers[i].GetObjectId()) as VisualPlayerAgent;

            if (vpa.IsAnimating())
            {
                finished = false;
                break;
            }
        }

        return finished;
    }

    private void PlayVictoryAnimations()
    {
        if (unitySim.IsLocalPlayerWin())
        {
            PlayVictoryForFaction(unitySim.SimManager.GetPlayerFaction());
        }
        else
        {
            PlayVictoryForFaction(unitySim.SimManager.GetOpponentFaction());
        }
    }

    /// <summary>
    /// Runs the end-of-battle sequence once the game is over. It restores the time scale, tells the
    /// arena the result, starts the win or lose music and saves hint progress. On a win it may play
    /// a boss soul drop. It then waits for dying agents and the match end, drops the chest, runs
    /// the end dialog, poses winners, switches to the result camera and finally calls
    /// OnGameComplete.
    /// </summary>
    private IEnumerator GameEnded(SimEvent simEvent)
    {
        gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.AllHUD, false);

        // Resume standard bump the look time scale.
        timeManager.ResumeStandardTimeScale();

        bool localPlayerWin = unitySim.IsLocalPlayerWin();

        if (unitySim.CurrentBattleArena != null)
        {
            unitySim.CurrentBattleArena.OnEndGame(localPlayerWin);
        }

        string endGameMusic = localPlayerWin ? "win victory event" : "Lose Defeat event";
        Singleton<AudioManager>.Instance.PlayScreenMusic(endGameMusic);

        // The battle end notification is sent only when iData[1] is 0.
        if (simEvent.iData[1] == 0)
        {
            NotificationService.BattleEndNotification();
        }

        var interactionHintManager = interactionManager.gameObject.GetComponent<InteractionHintSystem>();
        interactionHintManager.SaveProgress();

        var stopTime = Time.time;
        bool isFinalBoss = false;
        bool token = false;
        if(localPlayerWin)
        {
            var questId = unitySim.SimManager.GetQuestId();

            if (questId > 0)
            {
                SimQuestDefinition questDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
                isFinalBoss = blackcomb.common.services.quest.BlackcombQuestValidator.IsSecretLocation(questDef);
                // Unlike ClearWave, the current wave value is used directly as the quest battle
                // index.
                int currentWave = unitySim.SimManager.GetCurrentWave();
                if (questDef.QuestBattles[currentWave].hasSoulDropCinematic && !BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared)
                {
                    token = ShowEnemiesDrop(true);
                }
            }
            if (token)
            {
                yield return new WaitForSeconds(6.0f);
            }
        }

        // The dying wait shares the 10 s budget started at stopTime, before any soul drop. After a
        // 6 s drop hold, only about 4 s of waiting remain.
        while (Time.time - stopTime <= 10.0f && visualManager.IsAnybodyInVisualState(VisualPlayerAgent.VisualState.Dying))
        {
            yield return null;
        }

        while (Singleton<MatchClientManager>.Instance.WaitingForMatchEnd)
        {
            yield return null;
        }
        timeManager.ResumeStandardTimeScale();
        // The chest falls only on a win with no soul drop outside APVP. It is golden for a secret
        // location or for event and regular dungeons.
        if (localPlayerWin && !token && !IsAPVP)
        {
            CameraManager.Instance.MainCamChestZoom();
            yield return new WaitForSeconds(1.5f);
            DropChest(isFinalBoss || unitySim.IsEventDungeon() || unitySim.IsRegularDungeon());
            CameraShake.Instance.Activate(0.1f, 0.5f, new Vector3(1, 1, 1), Vector3.zero, 8f);
            yield return new WaitForSeconds(1.75f);
        }

        var mapDialog = ServiceLocator.Get<BattleDialogManager>();
        // The dialog name depends on whether the local player won; the cut scene it may start is
        // awaited before the victory poses.
        mapDialog.TriggerDialog(unitySim.IsLocalPlayerWin() ? "bossBattleStopWin" : "bossBattleStopLose");
        while (ServiceLocator.Get<CutSceneManager>().IsProcessing)
        {
            yield return null;
        }

        // A tie skips the victory poses and uses the tie camera; otherwise the camera follows the
        // winning side.
        if (!unitySim.IsGameTie())
        {
            PlayVictoryAnimations();
        }

        gameplayScreen.DisableHudUI(true, false, true);
        gameplayScreen.ShowMenuBtn(false, true);
        visualManager.ToggleAllInfoBars(false);

        if (unitySim.IsGameTie())
        {
            CameraManager.Instance.SwitchToCamera(CameraTypes.Victory_tie);
        }
        else if (localPlayerWin)
        {
            CameraManager.Instance.SwitchToCamera(CameraTypes.Victory_allies);
        }
        else
        {
            CameraManager.Instance.SwitchToCamera(CameraTypes.Victory_enemies);
        }

        yield return new WaitForSeconds(1.5f);

        gameplayScreen.OnGameComplete();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Asks eligible dead agents to drop loot and reports whether any did; callers hold 6 s when it
    /// returns true. Inactive agents, non-bosses when onlyBoss is set, and agents under player
    /// control are skipped. When bosses drop, the last one gets the boss death camera.
    /// </summary>
    private bool ShowEnemiesDrop(bool onlyBoss)
    {
        bool isDrop = false;
        VisualPlayerAgent bossAgent = null;
        for (int i = 0; i < deadAgents.Count; ++i)
        {
            VisualPlayerAgent agent = deadAgents[i];

            if (!agent.gameObject.activeSelf)
            {
                continue;
            }

            if(agent.simObject.agentType != SimAgentTypes.Boss && onlyBoss)
            {
                continue;
            }

            if (unitySim.IsAgentUnderPlayerControl(agent.simObject))
                continue;

            if (agent.Drop())
            {
                if(agent.simObject.agentType == SimAgentTypes.Boss)
                {
                    bossAgent = agent;
                }
                isDrop = true;
            }
        }
        if(bossAgent != null)
        {
            CameraManager.Instance.SetActiveCamera(CameraTypes.Boss_Death_01, CameraTypes.Main, bossAgent, bossAgent);
        }
        return isDrop;
    }

    /// <summary>
    /// Loads the gold or rainbow chest asset and drops it at the CHEST slot, rotated 210 degrees
    /// about the up axis, with the falling trigger set. Nothing spawns when the asset or the slot
    /// is missing. The spawning VFX comes from the ChestObject on the loaded prefab, not on the new
    /// instance.
    /// </summary>
    private void DropChest(bool golden)
    {
        VisualManager vMan = GameplayServiceLocatorHelper.Get<VisualManager>();
        SlotDefinition chestSlot = vMan.slotsContainer.GetSlotDefinitionFromID((int)VisualManager.SLOT.CHEST);
        GameObject chestPack;
        if (golden)
        {
            chestPack = Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock("goldChest") as GameObject;
        }
        else
        {
            chestPack = Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock("rainbowChest") as GameObject;
        }
        if (chestPack != null && chestSlot != null)
        {
            GameObject chestObj = GameObject.Instantiate(chestPack, chestSlot.transform.position, Quaternion.AngleAxis(210, Vector3.up));

            Animator chestObjAnim = chestObj.GetComponentInChildren<Animator>();
            chestObjAnim.SetTrigger(PackAnims.FALLING_ANIM);

            ChestObject chestObject = chestPack.GetComponent<ChestObject>();
            if (chestObject != null)
            {
                VFXManager vfxManager = GameplayServiceLocatorHelper.Get<VFXManager>();
                vfxManager.SpawnVFX(chestObject.spawningVFXPrefab.transform, chestSlot.transform);
            }
        }
    }

    /// <summary>
    /// Plays death for one agent. Die runs only for a visible agent whose visual state is still
    /// ordered before Dying, so a second death event does not restart it. Selection is redone only
    /// when the dead agent belongs to another faction than the acting challenger, and that
    /// challenger is controlled here or is the local one.
    /// </summary>
    private IEnumerator AgentDie(VisualPlayerAgent source, int currentPlayerTurn)
    {
        if (source.simObject.isVisible && source.CurrentVisualState < VisualPlayerAgent.VisualState.Dying)
        {
            gameplayScreen.HideInfoBar(source);
            source.Die();
        }

        if (!deadAgents.Contains(source))
        {
            deadAgents.Add(source);
        }

        source.DeactivateVFX();

        gameplayScreen.ShowTargetPickers(false);

        if (source.simObject.faction != unitySim.GetPlayerChallenger(currentPlayerTurn).faction)
        {
            if (unitySim.IsPlayerControl(currentPlayerTurn) || unitySim.GetLocalPlayerChallenger().id == currentPlayerTurn)
            {
                // Force a new agent selection to bump off the killed target in case the next action is the opponent's turn.
                unitySim.SelectNextPlayerAgent(currentPlayerTurn);

                // Update the new target
                unitySim.SelectNextOpponentTarget(currentPlayerTurn);
            }
        }

        yield return null;
    }

    /// <summary>
    /// OnSwapAgent passes the event's target as currentAgent and its source as outAgent. Components
    /// are updated one frame after the visibility change, and in a replay the sim is resumed here.
    /// </summary>
    private IEnumerator SwapEddies(VisualPlayerAgent currentAgent, VisualPlayerAgent outAgent)
    {
        gameplayScreen.SetAgentVisibility(currentAgent, outAgent);

        yield return null;

        gameplayScreen.UpdateAgentVisualComponents(currentAgent);

        if (unitySim.IsReplayActive)
        {
            unitySim.OnVisualsCompleted();
        }
    }

    /// <summary>
    /// Hides the parent object of every renderer, then shows them again after a delay chosen by
    /// path. The boss flag gives 5.5 s, and SummonAllies passes it for non-boss opponents. Regular
    /// agents reappear after 0.7 s with a swap-in and buff 0.7 s later, and other types after 2.0
    /// s. The renderer list is taken once at the start and reused to reveal the same objects.
    /// </summary>
    private IEnumerator IntroCharacterPresentation(VisualPlayerAgent currentAgent, bool boss = false)
    {
        // Remember agent's renderers
        var renderers = currentAgent.GetComponentsInChildren<Renderer>();

        // Hide it
        for (int k = 0; k < renderers.Length; k++)
        {
            var p = renderers[k].transform.parent.gameObject;
            if (p != null)
            {
                p.SetActive(false);
            }
        }

        if (boss)
        {
            yield return new WaitForSeconds(5.5f);

            for (int k = 0; k < renderers.Length; k++)
            {
                var p = renderers[k].transform.parent.gameObject;
                if (p != null)
                {
                    p.SetActive(true);
                }
            }
            currentAgent.IntroBuff();
        }
        else
        {
            var c = currentAgent.GetSimObject();
            if (c.agentType == SimAgentTypes.Regular)
            {
                yield return new WaitForSeconds(0.7f);
                for (int k = 0; k < renderers.Length; k++)
                {
                    var p = renderers[k].transform.parent.gameObject;
                    if (p != null)
                    {
                        p.SetActive(true);
                    }
                }

                currentAgent.SwapIn();

                yield return new WaitForSeconds(0.7f);
                currentAgent.IntroBuff();
            }
            else
            {
                yield return new WaitForSeconds(2.0f);
                for (int k = 0; k < renderers.Length; k++)
                {
                    var p = renderers[k].transform.parent.gameObject;
                    if (p != null)
                    {
                        p.SetActive(true);
                    }
                }
                currentAgent.IntroBuff();
            }


        }

        yield return null;
    }


    /// <summary>
    /// Starts the 5.5 s presentation for every non-boss opponent in the list at once, without
    /// awaiting them.
    /// </summary>
    private void SummonAllies(List<SimPlayerAgent> livingAgents)
    {
        for (int i = 0; i < livingAgents.Count; ++i)
        {
            if (livingAgents[i].faction == unitySim.SimManager.GetOpponentFaction() && livingAgents[i].agentType != SimAgentTypes.Boss)
            {
                VisualPlayerAgent oppoVpa = visualManager.GetVisualObject(livingAgents[i].GetObjectId()) as VisualPlayerAgent;
                unitySim.StartCoroutine(IntroCharacterPresentation(oppoVpa, true));
            }
        }
    }

    /// <summary>
    /// Plays the wave intro when the battle belongs to a quest. With a boss, a flagged intro and
    /// startQuestCleared false, the boss's IntroOverride runs. Without an override, the default
    /// boss camera sequence takes about 1 + 0.25 + 2.2 + 1 = 4.45 s. Other quest waves show wave
    /// info, fade in and pause 0.5 s. For questId 0 or less this does nothing, including no fade
    /// from black.
    /// </summary>
    private IEnumerator IntroBossPresentation(List<SimPlayerAgent> livingAgents, VisualPlayerAgent visualBossAgent)
    {
        // Pan to agents
        int currentWave = unitySim.SimManager.GetCurrentWave();
        int questId = unitySim.SimManager.GetQuestId();

        if (questId > 0)
        {
            SimQuestDefinition questDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
            bool tutorialRun = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared;
            if (visualBossAgent != null && questDef.QuestBattles[currentWave].hasIntro && !tutorialRun)
            {
                if (questDef.QuestBattles[currentWave].hasAlliesSummonIntro)
                {
                    SummonAllies(livingAgents);
                }

                IntroOverride introOverride = visualBossAgent.GetComponent<IntroOverride>();
                CharacterAnimator cAnimator = visualBossAgent.GetComponent<CharacterAnimator>();

                if (introOverride != null)
                {

                    // The fade is started without waiting so it runs alongside the override's own
                    // sequence.
                    unitySim.StartCoroutine(gameplayScreen.FadeFromBlack(0.25f));

                    yield return unitySim.StartCoroutine(introOverride.Execute(this, visualBossAgent));
                }
                else
                {
                    CameraManager.Instance.SetActiveCamera(CameraTypes.Boss_Intro_01, CameraTypes.Main, visualBossAgent, visualBossAgent);
                    CameraManager.Instance.SetBossIntroCamera(visualBossAgent);
                    yield return new WaitForSeconds(1.0f);

                    ShowWaveInfo();
                    yield return unitySim.StartCoroutine(gameplayScreen.FadeFromBlack(0.25f));

                    yield return new WaitForSeconds(2.2f);

                    cAnimator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Buff_01);

                    yield return new WaitForSeconds(1.0f);
                }

            }
            else
            {
                if (questDef.QuestBattles[currentWave].hasAlliesSummonIntro && !BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.startQuestCleared)
                {
                    SummonAllies(livingAgents);
                }
                ShowWaveInfo();
                yield return unitySim.StartCoroutine(gameplayScreen.FadeFromBlack(0.25f));

                yield return new WaitForSeconds(0.5f);
            }

        }
    }

    /// <summary>
    /// Plays the summon ability animation, waits its length and then deactivates the object.
    /// </summary>
    private IEnumerator SummonCharacter(GameObject go, CharacterAnimator animator)
    {
        animator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Special_01);

        yield return new WaitForSeconds(animator.GetAnimLength());

        go.SetActive(false);

        yield break;
    }
    #endregion

    #region EVENT FUNCTIONS
    /// <summary>
    /// Applied at once rather than submitted as playback.
    /// </summary>
    public void OnAgentCreated(BlackSimEvent simEvent)
    {
        visualManager.AddAgent(simEvent.source as SimPlayerAgent);
    }

    /// <summary>
    /// iData[1] carries the targeting type that sets the front-and-back and back flags. iData[2]
    /// selects the Hunted currency revive path and otherwise sets the Spared flag.
    /// </summary>
    public void OnAgentRevive(BlackSimEvent simEvent)
    {
        if(simEvent.iData[2] == (long)ConditionTypes.Hunted)
        {
            visualManager.ReviveAgentWithCurrency(
                (SimPlayerAgent)simEvent.source,
                (SimPlayerAgent)simEvent.target,
                simEvent.iData[2] == (long)LootTypes.Currency);
        }
        else
        {
            visualManager.ReviveAgent(
                (SimPlayerAgent)simEvent.source,
                (SimPlayerAgent)simEvent.target,
                simEvent.iData[1] == (long)VisualManager.TargetingType.FrontAndBack,
                simEvent.iData[2] == (long)ConditionTypes.Spared,
                simEvent.iData[1] == (long)VisualManager.TargetingType.Back);
        }
    }

    /// <summary>
    /// iData[0] is the player turn passed to AgentDie. The tutorial event is sent when the event
    /// arrives, not when the death playback runs.
    /// </summary>
    public void OnAgentDied(BlackSimEvent simEvent)
    {
        VisualPlayerAgent source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        int currentPlayerTurn = simEvent.iData[0];
        eventPlaybackHandler.AddEventPlaybackSequence( AgentDie(source, currentPlayerTurn), true );

        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.AGENT_DIE, simEvent.source.GetObjectId().ToString());
    }

    /// <summary>
    /// Same as the event overload, for callers that hold only an agent id and turn.
    /// </summary>
    public void OnAgentDied(int agentId, int playerTurn)
    {
        VisualPlayerAgent source = (VisualPlayerAgent)visualManager.GetVisualObject(agentId);
        int currentPlayerTurn = playerTurn;
        eventPlaybackHandler.AddEventPlaybackSequence(AgentDie(source, currentPlayerTurn), true);

        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.AGENT_DIE, agentId.ToString());
    }

    public void OnTurnPrepare(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence( TurnPrepare( simEvent.payload.id ), true );
    }


    public void OnAgentTurnComplete(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence( AgentTurnComplete( simEvent ), true );
    }


    public void OnTurnEnded(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence( TurnEnded( simEvent ), true );
    }


    public void OnSummonCharacter(BlackSimEvent simEvent)
    {
        // The visual is created when the event arrives; only its summon animation is submitted as
        // playback, and nothing is submitted when no object comes back.
        GameObject target = visualManager.SummonCharacter(simEvent.source, simEvent.payload.id);

        if(target != null)
        {
            CharacterAnimator targetAnimator = target.GetComponent<CharacterAnimator>();
            eventPlaybackHandler.AddEventPlaybackSequence(SummonCharacter(target, targetAnimator), true);
        }
    }


    /// <summary>
    /// Unlike OnBeginNextWave, also applies the default autoplay setting to the widget and the
    /// wave's starting state.
    /// </summary>
    public void OnInitialWave(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence( BeginWave( simEvent ), true );

        SetupInitialWaveAutoplaySettings();
    }



    public void OnClearWave(BlackSimEvent simEvent)
    {
        // The wave end message goes out when the event arrives, separate from the ClearWave
        // playback.
        Singleton<EventBus>.Instance.Send(new OnWaveEnd());
        eventPlaybackHandler.AddEventPlaybackSequence( ClearWave(),true );

    }


    public void OnBeginNextWave(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence( BeginWave( simEvent ), true );
    }

    /// <summary>
    /// Waits for living agents to stop animating, with one 5 s budget shared by all of them. Once
    /// it is spent, any agent still animating is logged and skipped at once. It then hides the
    /// gameplay screen and plays the win or lose stinger.
    /// </summary>
    private IEnumerator GameEndWait(BlackSimEvent simEvent)
    {
        float startTime = Time.time;
        var livingAgents = unitySim.SimManager.GetLivingCharacters();
        for (int i = 0; i < livingAgents.Count; ++i)
        {
            var vpa = visualManager.GetVisualObject(livingAgents[i].GetObjectId()) as VisualPlayerAgent;

            // Wait for any visual events to finish, giving up after a while
            while (vpa.IsAnimating())
            {
                OnScreenDebugLog.Log("waiting for animation..." + (Time.time - startTime), OnScreenDebugLog.Channel.Default);
                if (Time.time - startTime > 5.0f)
                {
                    GARLETORDebug.LogError("Timed out waiting for animation: " + vpa);
                    break;
                }
                yield return null;
            }
        }

        gameplayScreen.ToggleScreenGamePlay(false);
        gameplayScreen.TriggerStingerAudio(unitySim.IsLocalPlayerWin());
    }

    /// <summary>
    /// Stops and reports the frame rate measurement if one is running, then submits GameEndWait. A
    /// win, quit or tie ends the game and submits GameEnded; a loss submits RetryScreen instead.
    /// </summary>
    public void OnGameEnded(BlackSimEvent simEvent)
    {
        if (FPSMeasurement.Instance != null)
        {
            FPSMeasurement.Measurement measure = FPSMeasurement.Instance.StopMeasurement();
            measure.questId = unitySim.SimManager.GetQuestId();
            if (NavigatorAnalytics.Instance != null)
            {
                NavigatorAnalytics.Instance.TrackPerformanceEvent(measure);
            }
        }

        eventPlaybackHandler.AddEventPlaybackSequence(GameEndWait(simEvent), true);

        if (unitySim.IsLocalPlayerWin() || unitySim.LocalPlayerQuit() || unitySim.IsGameTie())
        {
            unitySim.GameOver(simEvent);
            eventPlaybackHandler.AddEventPlaybackSequence(GameEnded(simEvent), true);
        }
        else
        {
            // Lose state, retry.
            eventPlaybackHandler.AddEventPlaybackSequence(RetryScreen(simEvent), true);
        }
    }

    /// <summary>
    /// After a 3 s death sound snapshot, non-APVP battles push the killed screen and wait while it
    /// is pushed or transitioning. A revive with the local challenger dead turns the autoplay
    /// effect off if autoplay was on. It then inserts a revive command and shows the gameplay
    /// screen again. Every other outcome, and every APVP loss, ends the game and submits GameEnded.
    /// </summary>
    private IEnumerator RetryScreen(BlackSimEvent simEvent)
    {
        gameplayScreen.TimeShifter.Disable();
        Singleton<AudioManager>.Instance.ConfigureDeathSnap();
        yield return new WaitForSeconds(3.0f);
        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();

        var retriedGame = false;

        GameKilledScreen screen = null;

        if (!unitySim.IsAPVPEnabled)
        {
            screen = ScreenManager.Instance.PushScreen<GameKilledScreen>(null);
            while (screen != null && (screen.IsPushed || screen.IsTransitioning))
            {
                yield return null;
            }

            if (screen.Revived)
            {
                SimPlayerChallenger challenger = unitySim.SimManager.GetLocalPlayerChallenger();

                if (!challenger.IsAlive())
                {
                    if (unitySim.SimManager.ActiveState.IsAutoplay && GameplayServiceLocatorHelper.IsRegistered<GameplayScreen>())
                    {
                        GameplayServiceLocatorHelper.Get<GameplayScreen>()._settingsWidget.SetAutoPlayEffect(false);
                    }

                    unitySim.InsertCommand(new SimCommandRevive(challenger.id));
                    retriedGame = true;

                    gameplayScreen.ToggleScreenGamePlay(true);
                }
            }

        }

        if (!retriedGame)
        {
            unitySim.GameOver(simEvent);
            eventPlaybackHandler.AddEventPlaybackSequence(GameEnded(simEvent), true);
        }
    }

    /// <summary>
    /// Only stores the swap animation; AgentTurnComplete plays it after that turn's other playbacks
    /// have finished.
    /// </summary>
    public void OnAnimationAgentSwap(BlackSimEvent simEvent)
    {
        SimPlayerAgent agent = simEvent.target as SimPlayerAgent;
        SimPlayerChallenger spc = unitySim.GetPlayerChallengerByFaction(agent.faction);
        animationPlaybackAction = spc.SwapPrimaryAnimation;
    }

    /// <summary>
    /// The entering agent's info bar is hidden as soon as the event arrives, before the swap
    /// playback runs.
    /// </summary>
    public void OnSwapAgent(BlackSimEvent simEvent)
    {
        VisualPlayerAgent currentAgent = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        VisualPlayerAgent outAgent = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());

        // Hide info bar.
        gameplayScreen.HideInfoBar(currentAgent);

        eventPlaybackHandler.AddEventPlaybackSequence(SwapEddies(outAgent, currentAgent), true );
    }

    public void OnAutoplayStateChanged(BlackSimEvent simEvent)
    {
        // Each flag is true only when its value is exactly 1.
        bool state = simEvent.iData[0] == 1;
        bool wasTurnSwapped = simEvent.iData[1] == 1;
        autoplayManager.AutoplayStateChanged(state, wasTurnSwapped);
    }

    #endregion

    #region LP Tests

    /// <summary>
    /// Reads the default autoplay setting once and applies it to the settings widget and the wave's
    /// starting autoplay state.
    /// </summary>
    private void SetupInitialWaveAutoplaySettings()
    {
        bool state = AutoplayManager.IsAutoplayOnByDefault();

        // Toggle setting widget's effect
        GameplayServiceLocatorHelper.Get<GameplayScreen>()._settingsWidget.SetAutoPlayEffect(state);

        autoplayManager.WaveInitializingAutoplayState = state;
    }
    #endregion
}
