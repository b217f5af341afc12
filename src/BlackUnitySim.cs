/*
 * Binds the turn-based battle simulation to a Unity scene and drives one match from setup to game
 * over. Initialize picks a synchronizer and seed (the shared match seed online, a random one
 * offline), builds the sim manager and its behaviour trees, attaches the command preprocessor,
 * gathers the visual, scenario, time-shift and input services, and registers the stats, dialog and
 * playback event handlers before starting scenario creation. WaitForBattleHud ticks the sim once
 * when the screen is ready, then starts the game directly offline or after the multiplayer
 * round-start event online. Player input reaches the sim through InsertCommand, and after each sim
 * tick the online state hash is published for peers. Stats feed the draw and defeat checks, and
 * GameOver reports the outcome to the matching service.
 */
using Lornetro;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using online.common.services.matches;
using online.common.services.photon;
using GARLETOR;
using GARLETOR.SkyNet;
using TalviNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.UI;

public partial class BlackUnitySim : MonoBehaviour
{
    /// <summary>
    /// Created in Initialize; nearly every member dereferences it, so they may only be used after
    /// Initialize has run.
    /// </summary>
    public BlackSimManager SimManager { get; private set; }
    public SimObjectiveManager simObjectiveManager { get; private set; }

    /// <summary>
    /// Filled in Initialize before AddListeners subscribes each entry to SimManager.OnSimEvents; a
    /// handler added after AddListeners would never receive events.
    /// </summary>
    List<SimEventHandler> eventHandlers = new List<SimEventHandler>();
    /// <summary>
    /// One instance is shared by SimManager, the command preprocessor and the sim driver, so all
    /// three see the same tick synchronization.
    /// </summary>
    private ISimSynchro simSynchro;
    private CommandPreprocessor commandPreprocessor;
    private VisualManager visualManager;
    private ScenarioManager scenarioManager;
    private TimeShifter timeShifter;
    private GameplayInputManager inputManager;
    private UnitySimDriver simDriver;
    private BlackMultiplayer multiplayer;
    private StatsManager simStatsManager;
    /// <summary>
    /// Set by AddListeners so RemoveListeners in OnDestroy does nothing when Initialize never ran
    /// and SimManager is still null.
    /// </summary>
    private bool isListening;
    /// <summary>
    /// StatsManager.GetStat takes string keys, so the enum names are converted once per type rather
    /// than on every draw or defeat check.
    /// </summary>
    private static readonly string totalTurnsTakenEnumString = StatsManager.SimStatType.TotalTurnsTaken.ToString();
    private static readonly string alliesKilledEnumString = StatsManager.SimStatType.AlliesKilled.ToString();
    private static readonly string enemiesKilledEnumString = StatsManager.SimStatType.EnemiesKilled.ToString();
    private static readonly string timeStartedEnumString = StatsManager.SimStatType.TimeStarted.ToString();
 
    public bool IsReplayActive { get { return SimManager.replayActive; }}

    /// <summary>
    /// Raised at the start of Initialize, before the scenario coroutine runs.
    /// </summary>
    public bool isWaitingForScenarioData;
    /// <summary>
    /// Null means not yet worked out; each flag is cached only once a positive quest id resolves to
    /// a quest definition.
    /// </summary>
    private bool? isEventDungeon;
    private bool? isSecretLocation;
    private bool? isRegularDungeon;

    /// <summary>
    /// A quest id of zero or less returns false without caching, so the lookup is retried on the
    /// next call; once cached, the value is reused for the rest of this component's life.
    /// </summary>
    public bool IsEventDungeon()
    {
        if (!isEventDungeon.HasValue)
        {
            int questId = SimManager.GetQuestId();
            if (questId > 0)
            {
                SimQuestDefinition questDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
                if (questDefinition != null)
                {
                    isEventDungeon = BlackcombQuestValidator.IsEventWorld(questDefinition);
                }
            }
            else
            {
                return false;
            }
        }
        return isEventDungeon.Value;
    }

    /// <summary>
    /// Same lazy lookup as IsEventDungeon, here for the secret-location flag of the quest.
    /// </summary>
    public bool IsSecretLocation()
    {
        if (!isSecretLocation.HasValue)
        {
            int questId = SimManager.GetQuestId();
            if (questId > 0)
            {
                SimQuestDefinition questDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
                if (questDefinition != null)
                {
                    isSecretLocation = BlackcombQuestValidator.IsSecretLocation(questDefinition);
                }
            }
            else
            {
                return false;
            }
        }
        return isSecretLocation.Value;
    }

    /// <summary>
    /// Same lazy lookup as IsEventDungeon, here for the regular-dungeon flag of the quest.
    /// </summary>
    public bool IsRegularDungeon()
    {
        if (!isRegularDungeon.HasValue)
        {
            int questId = SimManager.GetQuestId();
            if (questId > 0)
            {
                SimQuestDefinition questDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId) as SimQuestDefinition;
                if (questDefinition != null)
                {
                    isRegularDungeon = BlackcombQuestValidator.IsRegularDungeon(questDefinition);
                }
            }
            else
            {
                return false;
            }
        }
        return isRegularDungeon.Value;
    }

    public BattleArena CurrentBattleArena
    {
        get
        {
            // Null until Initialize has resolved the scenario manager.
            return scenarioManager == null ? null : scenarioManager.CurrentBattleArena;
        }
    }

    /// <summary>
    /// The order matters: the synchronizer and seed must exist before SimManager is built,
    /// behaviour trees must be loaded before any tick, and listeners must be attached before
    /// CreateScenario starts producing sim events.
    /// </summary>
    public void Initialize()
    {
        isWaitingForScenarioData = true;
        multiplayer = ServiceLocator.Get<BlackMultiplayer>();

        int seed;
        // Online peers must share the match seed so their deterministic sims roll the same
        // numbers; offline, Random.Range with int bounds excludes the maximum, so the seed falls
        // in 0 to int.MaxValue - 1.
        if (multiplayer.isOnline)
        {
            simSynchro = new BlackSimSkyNetSynchro(ServiceLocator.Get<SkyNetManager>());
            seed = multiplayer.matchSeed;
        }
        else
        {
            simSynchro = new SimSynchroBase();
            seed = UnityEngine.Random.Range(0, int.MaxValue);
        }

        SimManager = new BlackSimManager(GameLoader.DataManager, seed, multiplayer.isOnline, IsAPVPEnabled, GameLoader.FirstTurnDecider);
        // Assigned after construction so the sim manager uses the same synchronizer that the
        // preprocessor and driver receive below.
        SimManager.SimSynchro = simSynchro;

        BehaviourTreeLoader behaviourTreeLoader = new BehaviourTreeLoaderBundles(this);
        SimBehaviourTreeData behaviourTrees = new SimBehaviourTreeData(behaviourTreeLoader, AuthenticatePhotonClientResponse.StopAllConnections("", 7234));
        // Trees are read through the sim's own data manager and handed to the sim as a collection
        // before play starts.
        behaviourTrees.LoadAll(SimManager.dataManager);
        SimManager.BTreeCollection = behaviourTrees.BtreeCollection;

        // Added as a component on this GameObject, so it lives and is destroyed with this object.
        commandPreprocessor = gameObject.AddComponent<CommandPreprocessor>();
        commandPreprocessor.Initialize(this, simSynchro);

        visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
        scenarioManager = GameplayServiceLocatorHelper.Get<ScenarioManager>();
        timeShifter = GameplayServiceLocatorHelper.Get<TimeShifter>();
        inputManager = GameplayServiceLocatorHelper.Get<GameplayInputManager>();

        // This single StatsManager is fed by the stats event handler and read by the objective
        // manager and by CheckForDraw and CheckForDefeat.
        simStatsManager = new StatsManager();
        EventStatsHandler eventStatsHandler = new EventStatsHandler(simStatsManager);
        eventHandlers.Add(new SimEventHandler(eventStatsHandler));

        simObjectiveManager = new SimObjectiveManager(simStatsManager);

        EventPlaybackHandler eventPlaybackHandler = new EventPlaybackHandler();
        // The dialog handler wraps the playback handler and is registered before it; multicast
        // delegates run in subscription order, so the dialog handler sees each event batch first.
        EventDialogHandler eventDialogHandler = new EventDialogHandler(eventPlaybackHandler);
        eventHandlers.Add(new SimEventHandler(eventDialogHandler));
        eventHandlers.Add(new SimEventHandler(eventPlaybackHandler));
        // Playback runs as a coroutine owned by this MonoBehaviour and stops when the object is
        // destroyed or deactivated.
        StartCoroutine(eventPlaybackHandler.PlaybackSequences());

        simDriver = new UnitySimDriver(SimManager, simSynchro);

        AddListeners();

        // Started last, once every handler and listener is in place.
        StartCoroutine(CreateScenario());
    }

    void OnDestroy()
    {
        RemoveListeners();
        UnloadAssets();
        // Restores the device sleep setting when the battle scene goes away.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void AddListeners()
    {
        foreach (SimEventHandler simEventHandler in eventHandlers)
        {
            SimManager.OnSimEvents += simEventHandler.OnSimEvents;
        }
        SimManager.OnTick += OnSimManagerTick;
        SimManager.OnPostTick += OnSimManagerPostTick;

        // Only online matches subscribe to round start; offline play starts from WaitForBattleHud
        // instead.
        if (multiplayer.isOnline)
        {
            multiplayer.OnRoundStarted += OnMultiplayerRoundStartedHandler;
        }
        isListening = true;
    }

    void RemoveListeners()
    {
        if (isListening)
        {
            foreach (SimEventHandler simEventHandler in eventHandlers)
            {
                SimManager.OnSimEvents -= simEventHandler.OnSimEvents;
            }
            SimManager.OnTick -= OnSimManagerTick;
            SimManager.OnPostTick -= OnSimManagerPostTick;
            // Removing a delegate that was never added is a no-op in C#, so this line is harmless
            // in offline play.
            multiplayer.OnRoundStarted -= OnMultiplayerRoundStartedHandler;
        }
    }

    /// <summary>
    /// Empty per-frame callback; the sim advances through the driver and synchronizer, not here.
    /// </summary>
    void Update()
    {
        
    }

    /// <summary>
    /// Polls once per frame until the screen transition and the gameplay screen setup both finish,
    /// then runs one initial sim tick before the match begins.
    /// </summary>
    IEnumerator WaitForBattleHud()
    {
        while (Singleton<ScreenTransitioner>.Instance.transitionInProgress)
        {
            yield return null;
        }

        while (GameplayServiceLocatorHelper.Get<GameplayScreen>().initializeComponents)
        {
            yield return null;
        }

        SimManager.Tick();

        if (multiplayer.isOnline)
        {
            // Let the other client know we are ready to go
            multiplayer.OnGameReady();
        }
        else
        {
            StartCoroutine(StartGame());
        }
    }

    /// <summary>
    /// Empty callback; nothing happens on a loading error.
    /// </summary>
    void LoadingErrorCallback()
    {

    }

    bool isPreloading = false;
    public bool IsPreloading { get { return isPreloading; } }

    /// <summary>
    /// Usage counts are reset first so the preloads that follow mark exactly what this scenario
    /// needs; UnloadAssets later clears whatever was not marked.
    /// </summary>
    void PreloadAssets(SimScenarioData sd)
    {
        isPreloading = true;
        if (Singleton<ScriptableObjectDatabase>.Instance != null)
        {
            Singleton<ScriptableObjectDatabase>.Instance.ResetUsage();
        }
        StartCoroutine(WaitingForPreload(sd));
    }

    /// <summary>
    /// Eddie entries get their costume parts preloaded as well; regular characters load only their
    /// character object, abilities and talismans.
    /// </summary>
    void PreloadAgentAssets(ScriptableObjectDatabase sod, SimScenarioData.BattleFormationDef battleFormationDef)
    {
        foreach (SimScenarioData.EddieBattleCharacterDef eddie in battleFormationDef.eddieDefList)
        {
            sod.PreloadScriptableObjectByName(eddie.characterDefinition.characterScriptableObject);
            PreloadCharacterAbilitiesByType(eddie.characterDefinition);
            PreloadTalismanAssets(eddie.talismanDefinitionList);
            PreloadCostumeAssets(eddie);
        }
        foreach (SimScenarioData.BattleCharacterDef battleCharacterDef in battleFormationDef.characterDefList)
        {
            sod.PreloadScriptableObjectByName(battleCharacterDef.characterDefinition.characterScriptableObject);
            PreloadCharacterAbilitiesByType(battleCharacterDef.characterDefinition);
            PreloadTalismanAssets(battleCharacterDef.talismanDefinitionList);
        }
    }

    void PreloadSummonCharacterAssetsById(int id)
    {
        // Ids of zero or less mean no reference, so no database lookup is made.
        if (id <= 0)
        {
            return;
        }
        EventBehaviourScriptableObject ebso = Lornetro.TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(id) as EventBehaviourScriptableObject;
        if (ebso != null)
        {
            // Only event-behaviour objects can carry summon characters; any other object type
            // found for the id is skipped.
            ebso.PreloadSummonCharacterAssets();
        }
    }

    void PreloadTalismanAssets(List<SimTalismanDefinition> std)
    {
        // A null list or null entries are skipped, and only talismans with a positive set-effect
        // id trigger loading.
        if (std != null)
        {
            for (int i = 0; i < std.Count; i++)
            {
                if (std[i] != null)
                {
                    if (std[i].setEffectId > 0)
                    {
                        TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(std[i].setEffect);
                        PreloadSummonCharacterAssetsById(std[i].setEffect);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each of the nine ability and passive slots is preloaded by id, then checked for summon
    /// characters so summoned units are ready before they appear.
    /// </summary>
    void PreloadCharacterAbilitiesByType(SimCharacterDefinition scd)
    {
        if (scd != null)
        {
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.basicAbilityPast);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.basicAbilityPresent);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.basicAbilityFuture);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.energyAbilityPast);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.energyAbilityPresent);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.energyAbilityFuture);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.specialAbility_1);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.specialAbility_2);
            TunableScriptableObjectDatabase.Instance.PreloadScriptableObjectBySID(scd.passiveEffect);
            PreloadSummonCharacterAssetsById(scd.basicAbilityPast);
            PreloadSummonCharacterAssetsById(scd.basicAbilityPresent);
            PreloadSummonCharacterAssetsById(scd.basicAbilityFuture);
            PreloadSummonCharacterAssetsById(scd.energyAbilityPast);
            PreloadSummonCharacterAssetsById(scd.energyAbilityPresent);
            PreloadSummonCharacterAssetsById(scd.energyAbilityFuture);
            PreloadSummonCharacterAssetsById(scd.specialAbility_1);
            PreloadSummonCharacterAssetsById(scd.specialAbility_2);
            PreloadSummonCharacterAssetsById(scd.passiveEffect);
        }
    }

    void PreloadCostumeAssets(SimScenarioData.BattleCharacterDef battleCharacterDef)
    {
        // Costume part ids are mapped to asset names, which are then preloaded one by one by name.
        string[] costumePartNames = CharacterCostumeBuilder.GetListOfCostumePartNames(battleCharacterDef.costumePartIds);
        for (int j = 0; j < costumePartNames.Length; ++j)
        {
            Singleton<ScriptableObjectDatabase>.Instance.PreloadScriptableObjectByName(costumePartNames[j]);
        }
    }

    /// <summary>
    /// Available periods go to both the sim state and the time shifter before SimManager.StartGame,
    /// and InduceTick then forces the first synchronized tick so play begins at once.
    /// </summary>
    public IEnumerator StartGame()
    {
        List<SimTimePeriods> playerAvailablePeriods = GetAvailablePeriods();

        SimManager.ActiveState.SetAvailablePeriods(playerAvailablePeriods);
        timeShifter.OnStartGame(playerAvailablePeriods);

        SimManager.StartGame();

        //synco force start
        simSynchro.InduceTick();

        // Enemy periods are set after the game starts; in a defense test the enemy mirrors the
        // local player's unlocks, otherwise they come from the opponent's profile metadata.
        if (IsAPVPEnabled)
        {
            // Reset enemies available time periods.
            List<SimTimePeriods> availableEnemyPeriods = IsDefenseTest ? GetAvailablePeriods() : GetPVPTargetAvailablePeriods();
            SimManager.ActiveState.SetEnemyAvailblePeriods(availableEnemyPeriods);
        }

        // Id 0 is passed as the current challenger for the initial ally and enemy selection.
        SelectNextPlayerAgent(0);
        SelectNextOpponentTarget(0);

        // Replays show the replay menu, wait five seconds, then end the current tick so the
        // recorded playback starts advancing.
        if (SimManager.replayActive)
        {
            GameplayServiceLocatorHelper.Get<GameplayScreen>().ShowReplayMenu(true);
            yield return new WaitForSeconds(5f);
            simDriver.OnTickEnd();
        }
    }

    /// <summary>
    /// Present is always included; Past and Future are added only when their metadata key exists
    /// and holds the expected value, so metadata with neither entry yields just [Present], always
    /// ordered Present, Past, Future.
    /// </summary>
    public List<SimTimePeriods> GetPVPTargetAvailablePeriods()
    {
        List<SimTimePeriods> availablePeriods = new List<SimTimePeriods>();

        availablePeriods.Add(SimTimePeriods.Present);

        Dictionary<string, string> metaData = Singleton<APVPMatchManager>.Instance.TargetOpponent.userInfo.meta;

        string time;
        if (metaData.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 5359), out time) && time == AuthenticatePhotonClientResponse.StopAllConnections("", 7435))
        {
            availablePeriods.Add(SimTimePeriods.Past);
        }

        string futureAval;
        if (metaData.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 9576), out futureAval) && futureAval == AuthenticatePhotonClientResponse.StopAllConnections("", 5911))
        {
            availablePeriods.Add(SimTimePeriods.Future);
        }

        return availablePeriods;
    }

    public List<SimTimePeriods> GetAvailablePeriods()
    {
        //always add present.
        List<SimTimePeriods> availablePeriods = new List<SimTimePeriods>();

        availablePeriods.Add(SimTimePeriods.Present);

        // The player record is read even in replay, although only non-replay play uses its unlock
        // flags.
        blackcomb.common.services.players.BlackcombPlayerDTO playerDTO = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
        // Replays grant all three periods regardless of what the local player has unlocked; live
        // play adds Past and Future only if unlocked, e.g. future-only gives [Present, Future].
        if (IsReplayActive)
        {
            availablePeriods.Add(SimTimePeriods.Past);
            availablePeriods.Add(SimTimePeriods.Future);
        }
        else
        {
            if (playerDTO.pastAbilitiesUnlocked)
            {
                availablePeriods.Add(SimTimePeriods.Past);
            }
            if (playerDTO.futureAbilitiesUnlocked)
            {
                availablePeriods.Add(SimTimePeriods.Future);
            }
        }
        return availablePeriods;
    }

    public void SetSelectedTimePeriod(SimPlayerAgent agent, SimTimePeriods timePeriod)
    {
        SimManager.SetSelectedTimePeriod(agent, timePeriod);
    }

    void OnMultiplayerRoundStartedHandler()
    {
        // Unsubscribing first makes this a one-shot handler, so a later round-start event cannot
        // start the game a second time.
        multiplayer.OnRoundStarted -= OnMultiplayerRoundStartedHandler;
        StartCoroutine(StartGame());
    }

    public void OnSimManagerTick()
    {

    }

    // Online, the state each tick leaves goes to the other peers as a hash with the next tick (the state itself for a desync report).
    public void OnSimManagerPostTick()
    {
        if (multiplayer.isOnline)
        {
            SkyNetManager skyNetManager = ServiceLocator.Get<SkyNetManager>();
            string state = SimManager.ActiveState.ToJson();
            // The peer's tick count is used as the frame key, and the hash is computed from the
            // same JSON string that is sent along.
            skyNetManager.SetLocalFrameSync(skyNetManager.Peer.TickCount, SimState.ComputeHash(state), state);
        }
    }

    /// <summary>
    /// The sim driver moves to the next tick only once visuals report they are done, which keeps
    /// the sim from running ahead of the animations.
    /// </summary>
    public void OnVisualsCompleted()
    {
        simDriver.OnTickEnd();
    }

    public void InsertCommand(SimCommand command)
    {
        // During replay, commands come from the recording, so live input is dropped.
        if (SimManager.replayActive)
        {
            return;
        }

        commandPreprocessor.InsertCommand(command);
    }

    /// <summary>
    /// Keeps the last selected ally if it is still alive, visible, has a turn left and belongs to
    /// the given challenger's faction; otherwise picks the first living agent of that faction that
    /// still has a turn.
    /// </summary>
    public void SelectNextPlayerAgent(int currentChallengedId)
    {
        bool shouldHandlePickObject = true;
        VisualPlayerAgent previousVisualAgent = inputManager.TargetPicker.previouslySelectedAgent;
        if (previousVisualAgent != null)
        {
            SimPlayerAgent previousSimAgent = previousVisualAgent.simObject;
            if (previousSimAgent.isAlive && previousSimAgent.isVisible && previousSimAgent.HasTurn() && previousSimAgent.faction == SimManager.GetPlayerChallengerById(currentChallengedId).faction)
            {
                shouldHandlePickObject = false;
            }
        }

        if (shouldHandlePickObject)
        {
            List<SimPlayerAgent> playerAgents = SimManager.GetLivingCharactersOfFaction(SimManager.GetPlayerChallengerById(currentChallengedId).faction);
            foreach (SimPlayerAgent agent in playerAgents)
            {
                if (agent.HasTurn())
                {
                    previousVisualAgent = visualManager.GetVisualObject(agent.GetObjectId()) as VisualPlayerAgent;
                    break;
                }
            }
        }

        if (previousVisualAgent != null)
        {
            inputManager.TargetPicker.PickObject(previousVisualAgent, true);
            // The time shifter is enabled only when the picked agent's primary class is Assassin
            // and is disabled for every other class.
            if (previousVisualAgent.simObject.primaryCharacterDefinition.classType == SimCharacterClassTypes.Assassin)
            {
                timeShifter.Enable();
            }
            else
            {
                timeShifter.Disable();
            }
        }
    }

    /// <summary>
    /// Keeps the selected enemy if it is still alive, visible and outside the challenger's faction;
    /// otherwise picks the first living agent from the other factions.
    /// </summary>
    public void SelectNextOpponentTarget(int currentChallengedId)
    {
        VisualPlayerAgent visualTarget = inputManager.TargetPicker.SelectedEnemyAgent;
        bool shouldHandlePickObject = true;
        if (visualTarget != null)
        {
            SimPlayerAgent simTarget = visualTarget.simObject;
            if (simTarget.isAlive && simTarget.isVisible && simTarget.faction != SimManager.GetPlayerChallengerById(currentChallengedId).faction)
            {
                shouldHandlePickObject = false;
            }
        }
        if (shouldHandlePickObject)
        {
            List<SimPlayerAgent> playerAgents = SimManager.GetLivingCharactersOfOtherFaction(SimManager.GetPlayerChallengerById(currentChallengedId).faction);
            foreach (SimPlayerAgent agent in playerAgents)
            {
                if (agent.isAlive)
                {
                    visualTarget = visualManager.GetVisualObject(agent.GetObjectId()) as VisualPlayerAgent;
                    break;
                }
            }
        }

        if (visualTarget != null)
        {
            // The false flag marks this pick as an enemy target, where SelectNextPlayerAgent
            // passes true for an ally.
            inputManager.TargetPicker.PickObject(visualTarget, false);
        }
    }

    /// <summary>
    /// These getters forward straight to SimManager, so the sim manager is the single source of
    /// turn and challenger state.
    /// </summary>
    public int GetCurrentPlayerTurn()
    {
        return SimManager.GetPlayerTurn();
    }

    public SimPlayerAgent GetPlayerEddie()
    {
        return SimManager.GetEddieForFaction(SimManager.GetPlayerFaction());
    }

    public SimPlayerAgent GetPlayerEddieAgent()
    {
        return SimManager.GetLocalPlayerChallenger().GetEddieAgent();
    }

    public SimPlayerAgent GetCurrentTurnEddieAgent()
    {
        return SimManager.GetCurrentTurnChallenger().GetEddieAgent();
    }

    public SimPlayerChallenger GetCurrentTurnPlayerChallenger()
    {
        return SimManager.GetCurrentTurnChallenger();
    }

    public SimPlayerChallenger GetLocalPlayerChallenger()
    {
        return SimManager.GetLocalPlayerChallenger();
    }

    public SimPlayerChallenger GetOpponentPlayerChallenger()
    {
        return SimManager.GetOpponentPlayerChallenger();
    }

    public SimPlayerChallenger GetPlayerChallenger(int id)
    {
        return SimManager.GetPlayerChallenger(id);
    }

    public SimPlayerChallenger GetPlayerChallengerByFaction(FactionType faction)
    {
        return SimManager.GetPlayerChallengerByFaction(faction);
    }

    public SimPlayerChallenger GetPlayerChallengerForAgent(SimPlayerAgent agent)
    {
        return SimManager.GetPlayerChallengerByAgentId(agent.GetObjectId());
    }

    public bool IsPlayerControl(int playerTurn)
    {
        return SimManager.GetPlayerChallenger(playerTurn).controlType == ControlType.Player;
    }

    public bool IsPlayerFaction(int playerChallengerId)
    {
        return SimManager.GetPlayerChallenger(playerChallengerId).faction == SimManager.GetPlayerFaction();
    }

    public FactionType GetLocalPlayerFaction()
    {
        return SimManager.GetPlayerFaction();
    }

    public SimPlayerAgent GetSimAgent(int id)
    {
        return SimManager.GetAgentByID(id);
    }

    public bool NeedSecondaryTargetSelection(int simAgentId, int simActionId)
    {
        SimPlayerAgent agent = GetSimAgent(simAgentId);
        // Secondary-targeting, caster-ignoring and validity checks are answered by the agent
        // itself using the sim manager's current state; an unknown agent id is not guarded against
        // here.
        return agent.IsSecondaryTargeting(SimManager, simActionId);
    }

    public bool ActionTargetIgnoresCaster(int simAgentId, int simActionId)
    {
        SimPlayerAgent agent = GetSimAgent(simAgentId);
        return agent.ActionTargetIgnoresCaster(SimManager, simActionId);
    }

    public bool IsTargetingValid(int simAgentId, int simActionId)
    {
        SimPlayerAgent agent = GetSimAgent(simAgentId);
        return agent.IsTargetingValid(SimManager, simActionId);
    }

    public int GetAgentActionId(int simAgentId,SimActionType actionType, SimTimePeriods timePeriod)
    {
        SimPlayerAgent agent = GetSimAgent(simAgentId);
        return agent.GetActionId(actionType, timePeriod);
    }

    public bool IsAgentsTurn(int simAgentId)
    {
        SimPlayerChallenger currentPlayerChallenger = SimManager.GetCurrentTurnChallenger();
        SimPlayerAgent agent = SimManager.GetAgentByID(simAgentId);

        // Turn ownership is decided by faction, so any living agent of the current challenger's
        // faction counts as having the turn; an unknown id gives false.
        return agent != null && currentPlayerChallenger.faction == agent.faction;
    }

    public bool IsAgentUnderPlayerControl(SimPlayerAgent agent)
    {
        // Maps the agent's faction to its challenger id, then checks that challenger's control
        // type.
        int playerChallengerID = SimManager.GetPlayerChallengerByFaction(agent.faction).id;
        return IsPlayerControl(playerChallengerID);
    }

    public bool IsAutoplay
    {
        get { return SimManager.ActiveState.IsAutoplay; }
    }

    public bool[] GetObjectiveStates
    {
        get { return simObjectiveManager.GetObjectiveStates(); }
    }
	public bool IsMultiplayer
    {
        get { return multiplayer.isOnline; }
    }

    public bool IsAPVPEnabled
    {
        get { return Singleton<APVPMatchManager>.Instance.MatchState != APVPMatchManager.APVPMatchState.None; }
    }

    public bool IsDefenseTest
    {
        get { return Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchManager.APVPMatchState.DefenseTest; }
    }

    public SimTimePeriods GetCurrentTimePeriod()
    {
        return timeShifter.CurrentTimePeriod;
    }

    public VisualPlayerAgent GetSelectedVisualAllyAgent()
    {
        return inputManager.TargetPicker.GetSelectedAllyVisualAgent();
    }

    public VisualPlayerAgent GetSelectedVisualEnemyAgent()
    {
        return inputManager.TargetPicker.GetSelectedEnemyVisualAgent();
    }

    public VisualPlayerAgent GetVisualAgent(SimPlayerAgent simAgent)
    {
        if (simAgent != null)
        {
            return visualManager.GetVisualObject(simAgent.GetObjectId()) as VisualPlayerAgent;
        }
        return null;
    }

    public List<VisualPlayerAgent> GetVisualAgentsByFaction(FactionType faction)
    {
        List<VisualPlayerAgent> visualAgents = new List<VisualPlayerAgent>();
        // The returned list may contain nulls for agents without a visual object, since
        // GetVisualAgent's cast yields null in that case.
        List<SimPlayerAgent> SimAgents = GetPlayerChallengerByFaction(faction).playerAgents;

        foreach (SimPlayerAgent agent in SimAgents)
        {
            visualAgents.Add(GetVisualAgent(agent));
        }
        return visualAgents;
    }

    public List<VisualObject> GetAllVisualAgents()
    {
        return visualManager.visualObjectList;
    }

    public bool IsPassiveShownDuringAutoplayAndAbilities()
    {
        // Team2 is scanned as the boss faction; the first visual agent that needs the extra-large
        // animation camera makes this true.
        List<VisualPlayerAgent> visualBosses = GetVisualAgentsByFaction(FactionType.Team2);
        if (visualBosses != null)
        {
            foreach (VisualPlayerAgent agent in visualBosses)
            {
                if (agent != null && agent.RequiresXLAnimCamera)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void ExitGame()
    {
        // Assets are released and any online session closed before normal time scale resumes.
        UnloadAssets();
        if (IsMultiplayer)
        {
            multiplayer.Disconnect();
        }
        ServiceLocator.Get<TimeManager>().ResumeStandardTimeScale();
    }

    public void UnloadAssets()
    {
        if (Singleton<ScriptableObjectDatabase>.Exists == true)
        {
            ScriptableObjectDatabase sod = Singleton<ScriptableObjectDatabase>.Instance;
            if (sod != null)
            {
                // Resetting usage first marks every cached object unused, so ClearUnused then
                // releases all of them.
                sod.ResetUsage();
                sod.ClearUnused();
            }
        }
    }

    public void CheckForDraw(Action<int, int> checkForDraw)
    {
        // Two entries of the turn stat count as one full turn: 7 turns taken gives floor(7 / 2) =
        // 3; kills add allies and enemies lost, e.g. 2 + 5 = 7.
        int turnCounter = (int)Math.Floor((float)simStatsManager.GetStat(totalTurnsTakenEnumString) / 2);
        int killCounter = simStatsManager.GetStat(alliesKilledEnumString) + simStatsManager.GetStat(enemiesKilledEnumString);
        checkForDraw(turnCounter, killCounter);
    }

    public void CheckForDefeat(Action<int> checkForDefeat)
    {
        // Elapsed time in whole seconds: with Time.time at 125.7 and a start stat of 100, the
        // callback receives 125 - 100 = 25.
        int timeTaken = (int)Math.Floor(UnityEngine.Time.time) - simStatsManager.GetStat(timeStartedEnumString);
        checkForDefeat(timeTaken);
    }

    public void LocalPlayerDraw()
    {
        // The draw is recorded in the sim before the quit command is queued; like any command, the
        // quit is dropped during replay.
        SimManager.LocalPlayerDraw();
        InsertCommand(new SimCommandQuitGame());
    }

    public void LocalPlayerDefeat()
    {
        InsertCommand(new SimCommandQuitGame());
    }

    public bool LocalPlayerQuit()
    {
        return SimManager.LocalPlayerQuit();
    }

    public bool IsLocalPlayerWin()
    {
        return SimManager.IsLocalPlayerWin();
    }

    public bool IsGameTie()
    {
        return SimManager.ActiveState.matchReferee.GetMatchState() == MatchState.Tie;
    }

    public MatchOutcome GetMatchOutcome()
    {
        // A win is checked before a tie, so anything that is neither counts as a loss.
        if (IsLocalPlayerWin())
        {
            return MatchOutcome.Win;
        }
        else if (IsGameTie())
        {
            return MatchOutcome.Draw;
        }
        return MatchOutcome.Lose;
    }

    public void GameOver(SimEvent simEvent)
    {
        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.GAME_END);

        // The match server is told the result only for offline, non-async PvP matches that were
        // started through the match client.
        if (IsMultiplayer == false && IsAPVPEnabled == false && BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartDTO != null)
        {
            Singleton<MatchClientManager>.Instance.EndMatch(SimManager, simObjectiveManager, simEvent).Execute();
        }
        if (IsMultiplayer)
        {
            multiplayer.Disconnect();
            // Online play disconnects and marks the match response as a success instead of sending
            // an end-match call.
            BlackcombOnlineManager.Instance.Client.MatchClient.ServerResponse = blackcomb.client.services.ServerResponseState.Success;
        }
        else if (IsAPVPEnabled && Singleton<APVPMatchManager>.Instance.IsMatchUpOrRevenge)
        {
            Singleton<APVPMatchManager>.Instance.EndMatch(SimManager, GetMatchOutcome());
        }

        // The loot output is replaced with a fresh empty result in every case.
        BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput = new blackcomb.common.services.loot.LootTableEvaluatorOutput();
    }
}
