/*
 * Sets up and runs a turn-based battle between challengers. The constructor builds the state and
 * command log from one random seed and puts itself in the static SimObject.simManager, so every
 * SimObject reaches whichever manager was built last. SetupScenario must run before anything that
 * reads scenarioData or the referee's challengers. It makes one challenger per scenario entry and
 * spawns each side's wave-0 formation. A later wave goes through a round trip: CheckNextWave sets
 * nextWavePending and queues a SimCommandNextWave, then StartNextWave clears the flag and spawns
 * the new formation. Agent, challenger and turn queries all read ActiveState and its match
 * referee.
 */
using System.Collections.Generic;
using GARLETOR;
using Lornetro;

/// <summary>
/// The game's sim manager: builds the match from the scenario, answers the battle's questions about
/// agents and challengers, and creates the behaviours that actions and effects run.
/// </summary>
public class BlackSimManager : SimManager
{
    public const string STRING_KEY__BEHAVIOUR_AGENT_ID = "BehaviourAgentId";

    public readonly SimDataManager dataManager;
    public SimScenarioData scenarioData;
    /// <summary>
    /// Built at construction so that ObjectDied can record kills without a null check.
    /// </summary>
    public SimBattleReport battleReport = new SimBattleReport();
    /// <summary>
    /// Can stay null, in which case SetupAI gives agents their autoplay odds but no behaviour tree.
    /// It has to be set before SetupScenario for wave-0 agents to get trees.
    /// </summary>
    public BehaviourTreeCollection BTreeCollection;

    private readonly bool isMultiplayer;
    private readonly bool isAPVPEnabled;
    /// <summary>
    /// Set only by LocalPlayerDraw and never cleared here. Once set, LocalPlayerQuit and
    /// IsLocalPlayerWin both report false.
    /// </summary>
    private bool localPlayerDraw;
    /// <summary>
    /// True from CheckNextWave until StartNextWave. While it is true, CheckNextWave returns at
    /// once, so two deaths in the same wave queue only one wave change.
    /// </summary>
    private bool nextWavePending;

    public BlackSimManager(SimDataManager dataManager, int randomSeed, bool isMultiplayer, bool isAPVPEnabled, IFirstTurnDecider firstTurnDecider)
    {
        this.dataManager = dataManager;
        this.isMultiplayer = isMultiplayer;
        this.isAPVPEnabled = isAPVPEnabled;
        activeState = new BlackSimState(randomSeed, this, firstTurnDecider);
        commandLog = new BlackSimCommandLog();
        commandLog.randomSeed = randomSeed;
        // This static is shared by all SimObjects, so building a second manager takes it over from
        // the first.
        SimObject.simManager = this;
    }

    public BlackSimState ActiveState
    {
        get { return (BlackSimState)activeState; }
    }

    /// <summary>
    /// The `new` modifier hides the base member: callers typed as BlackSimManager get the cast
    /// BlackSimState, while callers going through SimManager get the base member. The cast throws
    /// if activeState holds any other state type.
    /// </summary>
    public new BlackSimState CurrentState
    {
        get { return (BlackSimState)activeState; }
    }

    public bool IsMultiplayer
    {
        get { return isMultiplayer; }
    }

    public bool IsAPVPEnabled
    {
        get { return isAPVPEnabled; }
    }

    /// <summary>
    /// Makes the base log store BlackSimCommandLogEntry objects, which matches the
    /// BlackSimCommandLog made in the constructor.
    /// </summary>
    protected override SimCommandLogEntry CreateLogEntry(ushort frameIndex, SimCommand command)
    {
        return new BlackSimCommandLogEntry(frameIndex, command);
    }

    #region Scenario
    /// <summary>
    /// Creates a challenger for each of the scenario's players and the agents of its first formation.
    /// </summary>
    public void SetupScenario(SimScenarioData scenarioData)
    {
        this.scenarioData = scenarioData;
        ((BlackSimCommandLog)commandLog).scenarioData = scenarioData;

        SimMatchReferee referee = ActiveState.matchReferee;
        // A challenger's id is its index in challengerList. CreateFormationAgents and
        // CheckNextWave rely on that to go from a challenger back to its scenario definition.
        SimPlayerChallenger[] challengers = new SimPlayerChallenger[scenarioData.challengerList.Count];
        for (int i = 0; i < challengers.Length; i++)
        {
            SimScenarioData.PlayerChallengerDef def = scenarioData.challengerList[i];
            // Energy start, gain and cap come from the player-rank growth curves at the side's
            // playerLevel.
            int energyStart = GetPlayerRankValue(PlayerRankDataIndexes.EnergyStart, def.playerLevel);
            int energyInc = GetPlayerRankValue(PlayerRankDataIndexes.EnergyInc, def.playerLevel);
            int energyMax = GetPlayerRankValue(PlayerRankDataIndexes.EnergyMax, def.playerLevel);

            SimPlayerChallenger challenger = new SimPlayerChallenger(this, ActiveState, referee, energyStart, energyInc, energyMax);
            challenger.id = i;
            challenger.faction = def.faction;
            challenger.controlType = def.controlType;
            challenger.modTarget = def.modTarget;
            challenger.activeMods = scenarioData.activeMods;
            challengers[i] = challenger;
        }
        // The referee has to hold the challengers before any agents are made, because
        // CreateFormationAgents reads referee.playerChallengers[challengerId].
        referee.SetChallengers(challengers);

        for (int i = 0; i < challengers.Length; i++)
        {
            CreateFormationAgents(i, 0);
        }
    }

    /// <summary>
    /// index picks one curve among all PlayerRankData objects, and playerLevel counts from 1. Level
    /// 5 reads Data[4]; level 0, or a level beyond the curve's length, throws.
    /// </summary>
    private int GetPlayerRankValue(int index, int playerLevel)
    {
        SimGrowthCurveDefinition curve = dataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData)[index] as SimGrowthCurveDefinition;
        return curve.Data[playerLevel - 1];
    }

    private void CreateFormationAgents(int challengerId, int wave)
    {
        SimScenarioData.PlayerChallengerDef def = scenarioData.challengerList[challengerId];
        SimPlayerChallenger challenger = ActiveState.matchReferee.playerChallengers[challengerId];
        // A side with no formation for this wave simply gets no agents.
        if (!def.HasFormationForBattle(wave))
        {
            return;
        }
        SimScenarioData.BattleFormationDef formation = def.GetBattleFormationDef(wave);
        // Eddies are made before characters, so they enter the state and the challenger's list in
        // that order.
        for (int i = 0; i < formation.eddieDefList.Count; i++)
        {
            CreateAgent(challenger, formation.eddieDefList[i], def.modTarget);
        }
        for (int i = 0; i < formation.characterDefList.Count; i++)
        {
            CreateAgent(challenger, formation.characterDefList[i], def.modTarget);
        }
    }

    private SimPlayerAgent CreateAgent(SimPlayerChallenger challenger, SimScenarioData.BattleCharacterDef characterDef, SimModifierTarget modTarget)
    {
        SimPlayerAgent agent = new SimPlayerAgent();
        agent.faction = challenger.faction;
        // The object is added to the state before SetCharacter and SetupAI run. Faction is set
        // first, so it is already in place when the object is registered.
        AddObject(agent);
        agent.SetCharacter(this, characterDef, modTarget, scenarioData.activeMods);
        SetupAI(agent, characterDef.aiArchetype);
        challenger.AddPlayerAgent(agent);

        BlackSimEvent createdEvent = new BlackSimEvent(BlackSimEvent.Type.AgentCreated, agent, null, challenger.id);
        // The payload holds [challenger id, visible flag]. For example, a hidden agent of
        // challenger 1 gives {1, 0}.
        createdEvent.iData = new int[] { challenger.id, agent.isVisible ? 1 : 0 };
        AddSimEvent(createdEvent);
        return agent;
    }

    // The agent plays by its archetype's behaviour tree when its side is on autoplay or AI, and rolls
    // its own interaction results with the archetype's odds.
    private void SetupAI(SimPlayerAgent agent, SimAIArchitypeDefinition archetype)
    {
        // With no archetype the agent gets neither autoplay odds nor a tree.
        if (archetype == null)
        {
            return;
        }
        agent.autoplayInteractionChances = archetype.interactionChances;
        agent.autoplayEnergyInteractionChances = archetype.energyInteractionChances;
        // A tree is used only when the collection is set and it returns one. The interaction odds
        // set above stay in place either way.
        BTree.BehaviourTree tree = BTreeCollection != null ? BTreeCollection.GetTree(archetype.behaviourTree, true) : null;
        if (tree != null)
        {
            agent.BTreeOperator = new BehaviourOperator { BehaviourTree = new BlackBehaviourTree(this, tree) };
            agent.InitBTree(this);
        }
    }

    public int GetQuestId()
    {
        // Gives 0 before a scenario has been set up.
        return scenarioData != null ? scenarioData.questId : 0;
    }

    public int GetCurrentWave()
    {
        return ActiveState.currentWave;
    }

    /// <summary>
    /// The wave count is the largest formation count of any side, and never less than 1. One player
    /// formation against three enemy formations gives 3. No scenario, or sides with no formations,
    /// gives 1.
    /// </summary>
    public int GetTotalWaves()
    {
        if (scenarioData == null)
        {
            return 1;
        }
        int waves = 1;
        for (int i = 0; i < scenarioData.challengerList.Count; i++)
        {
            waves = System.Math.Max(waves, scenarioData.challengerList[i].battleFormationList.Count);
        }
        return waves;
    }

    public bool IsNextWavePending
    {
        get { return nextWavePending; }
    }

    /// <summary>
    /// Called when a side has lost all its agents: if it has another formation, the wave is cleared and
    /// the next one comes in on the next tick.
    /// </summary>
    public void CheckNextWave(SimPlayerAgent deadAgent)
    {
        SimPlayerChallenger challenger = GetPlayerChallengerByFaction(deadAgent.faction, false);
        // Returns when a change is already queued or the current wave is the last. With 3 total
        // waves and current wave 2, 2 + 1 >= 3, so nothing happens.
        if (nextWavePending || GetCurrentWave() + 1 >= GetTotalWaves())
        {
            return;
        }
        SimScenarioData.PlayerChallengerDef def = scenarioData.challengerList[challenger.id];
        // Only the dying agent's own side is checked for a next formation.
        if (!def.HasFormationForBattle(GetCurrentWave() + 1))
        {
            return;
        }
        nextWavePending = true;
        BlackSimEvent clearEvent = new BlackSimEvent(BlackSimEvent.Type.ClearWave, null, null, challenger.id);
        // The payload holds [challenger id, wave being cleared].
        clearEvent.iData = new int[] { challenger.id, GetCurrentWave() };
        AddSimEvent(clearEvent);
        // The change is not made here. It is queued as an internal command that later leads to
        // StartNextWave.
        AddInternalCommand(new SimCommandNextWave(-1, challenger.id));
        ActiveState.InterruptEvents();
    }

    public void StartNextWave(int challengerId)
    {
        nextWavePending = false;
        // The formation built is the one at GetCurrentWave(), so the state's wave counter must
        // already point at the new wave when this runs.
        CreateFormationAgents(challengerId, GetCurrentWave());
        // Only the local player's challenger recovers health, whichever side the new wave is for.
        SimPlayerChallenger local = GetLocalPlayerChallenger();
        local.RecoverHealth();
        ActiveState.matchReferee.StartNextWave(challengerId);
    }
    #endregion

    #region Match
    public void StartGame()
    {
        ActiveState.StartGame();
    }

    public void InsertInteractionResult(int result, bool isEnd = true)
    {
        ActiveState.InsertInteractionResult(this, result, isEnd);
    }

    public void ObjectDied(SimPlayerAgent agent)
    {
        // Later calls for an agent that already died do nothing, so its event, kill record and
        // cleanup happen once.
        if (agent.isDeathTriggered)
        {
            return;
        }
        agent.isDeathTriggered = true;
        agent.hasTurn = false;

        BlackSimEvent diedEvent = new BlackSimEvent(BlackSimEvent.Type.AgentDied, agent, null, agent.GetObjectId());
        // The payload holds [player turn at death, agent object id].
        diedEvent.iData = new int[] { GetPlayerTurn(), agent.GetObjectId() };
        AddSimEvent(diedEvent);

        // Kills are recorded only for agents outside the player faction that have a primary
        // character definition.
        if (agent.faction != GetPlayerFaction() && agent.primaryCharacterDefinition != null)
        {
            battleReport.AddKilledEnemy(agent.GetObjectId(), agent.primaryCharacterDefinition.lootTable, agent.primaryCharacterDefinition.killValueOverride, agent.primaryCharacterDefinition.id);
        }

        // Cleanup runs before the scenario check.
        ActiveState.CleanUpAfterObjectDeath(this, agent.GetObjectId());
        ActiveState.CheckForScenarioUpdate(this, agent);
    }

    public void SetSelectedTimePeriod(SimPlayerAgent agent, SimTimePeriods timePeriod)
    {
        GetPlayerChallengerByAgentId(agent.GetObjectId()).SetTimePeriod(agent, timePeriod);
    }

    public void ClearAllChallengerTriggerLock()
    {
        SimPlayerChallenger[] challengers = ActiveState.matchReferee.playerChallengers;
        for (int i = 0; i < challengers.Length; i++)
        {
            challengers[i].ClearTriggerLocks();
        }
    }

    public void LocalPlayerDraw()
    {
        localPlayerDraw = true;
    }

    public bool LocalPlayerQuit()
    {
        SimMatchReferee referee = ActiveState.matchReferee;
        // A negative QuitPlayerId means no one has quit. A draw always reports false.
        return !localPlayerDraw && referee.QuitPlayerId >= 0 && referee.QuitPlayerId == GetLocalPlayerChallenger().id;
    }

    public bool IsLocalPlayerWin()
    {
        SimMatchReferee referee = ActiveState.matchReferee;
        // True only once the game is over, with no draw, and with a real winner id equal to the
        // local challenger's id.
        return referee.IsGameOver && !localPlayerDraw && referee.WinnerId >= 0 && referee.WinnerId == GetLocalPlayerChallenger().id;
    }

    public int GetPlayerTurn()
    {
        return ActiveState.matchReferee.PlayerTurn;
    }

    public int GetAgentTurnCount()
    {
        return ActiveState.matchReferee.agentTurnCounter;
    }

    public int GetTeamTurnCount()
    {
        return ActiveState.matchReferee.teamTurnCounter;
    }

    public int GetRoundCount()
    {
        return ActiveState.matchReferee.roundCounter;
    }
    #endregion

    #region Challengers
    public FactionType GetPlayerFaction()
    {
        // Before setup the player is Team1 and the opponent Team2.
        return scenarioData != null ? scenarioData.playerFactionType : FactionType.Team1;
    }

    public FactionType GetOpponentFaction()
    {
        return scenarioData != null ? scenarioData.opponentFactionType : FactionType.Team2;
    }

    public FactionType GetEnemyFaction(FactionType faction)
    {
        // Any faction other than Team1 maps to Team1.
        return faction == FactionType.Team1 ? FactionType.Team2 : FactionType.Team1;
    }

    public SimPlayerChallenger GetPlayerChallenger(int id)
    {
        return ActiveState.matchReferee.playerChallengers[id];
    }

    public SimPlayerChallenger GetPlayerChallengerById(int id)
    {
        return GetPlayerChallenger(id);
    }

    public SimPlayerChallenger GetPlayerChallengerByFaction(FactionType faction, bool chooseOpponent = false)
    {
        return ActiveState.GetChallengerForFaction(faction, chooseOpponent);
    }

    public SimPlayerChallenger GetPlayerChallengerByAgentId(int agentId)
    {
        // Scans every challenger's agent list first. If none holds the id, falls back to the
        // agent's faction; returns null when the state has no such agent.
        SimPlayerChallenger[] challengers = ActiveState.matchReferee.playerChallengers;
        for (int i = 0; i < challengers.Length; i++)
        {
            List<SimPlayerAgent> agents = challengers[i].playerAgents;
            for (int j = 0; j < agents.Count; j++)
            {
                if (agents[j].GetObjectId() == agentId)
                {
                    return challengers[i];
                }
            }
        }
        SimPlayerAgent agent = GetAgentByID(agentId);
        return agent != null ? GetPlayerChallengerByFaction(agent.faction) : null;
    }

    public SimPlayerChallenger GetLocalPlayerChallenger()
    {
        return GetPlayerChallengerByFaction(GetPlayerFaction());
    }

    public SimPlayerChallenger GetOpponentPlayerChallenger()
    {
        // chooseOpponent picks the challenger facing the player faction rather than the one
        // holding it.
        return GetPlayerChallengerByFaction(GetPlayerFaction(), true);
    }

    public SimPlayerChallenger GetCurrentTurnChallenger()
    {
        return ActiveState.GetCurrentTurnChallenger();
    }

    public SimPlayerAgent GetEddieForFaction(FactionType faction)
    {
        SimPlayerChallenger challenger = GetPlayerChallengerByFaction(faction);
        return challenger != null ? challenger.GetEddieAgent() : null;
    }
    #endregion

    #region Agents
    public SimPlayerAgent GetAgentByID(int id)
    {
        return GetObjectByID(id) as SimPlayerAgent;
    }

    /// <summary>
    /// Builds a new list on each call, in state order. Non-agent objects and removed agents are
    /// left out, so every filter below is linear in the number of objects.
    /// </summary>
    public List<SimPlayerAgent> GetCharacters()
    {
        List<SimPlayerAgent> agents = new List<SimPlayerAgent>();
        List<SimObject> objects = ActiveState.SimObjects;
        for (int i = 0; i < objects.Count; i++)
        {
            SimPlayerAgent agent = objects[i] as SimPlayerAgent;
            if (agent != null && !agent.IsRemoved)
            {
                agents.Add(agent);
            }
        }
        return agents;
    }

    public List<SimPlayerAgent> GetCharactersOfFaction(FactionType faction)
    {
        return GetCharacters().FindAll(a => a.faction == faction);
    }

    public List<SimPlayerAgent> GetLivingCharacters()
    {
        // Only alive and visible agents are kept, of any faction, with no feigning-death filter.
        return GetCharacters().FindAll(a => a.isAlive && a.isVisible);
    }

    public List<SimPlayerAgent> GetLivingCharactersOfFaction(FactionType faction, bool visibleOnly = true, bool excludeFeigningDeath = false)
    {
        return GetCharacters().FindAll(a => a.faction == faction && IsLiving(a, visibleOnly, excludeFeigningDeath));
    }

    public List<SimPlayerAgent> GetLivingCharactersOfOtherFaction(FactionType faction, bool visibleOnly = true, bool excludeFeigningDeath = false)
    {
        return GetCharacters().FindAll(a => a.faction != faction && IsLiving(a, visibleOnly, excludeFeigningDeath));
    }

    /// <summary>
    /// Dead agents always fail. Hidden agents fail only when visibleOnly is set, and feigning
    /// agents only when excludeFeigningDeath is set.
    /// </summary>
    private static bool IsLiving(SimPlayerAgent agent, bool visibleOnly, bool excludeFeigningDeath)
    {
        if (!agent.isAlive)
        {
            return false;
        }
        if (visibleOnly && !agent.isVisible)
        {
            return false;
        }
        if (excludeFeigningDeath && agent.isFeigningDeath)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region Behaviours
    public SimActionBehaviour CreateActionBehaviour(int actionId)
    {
        // Returns null when the data has no action with this id. Only a found behaviour is set up
        // with the state.
        SimActionBehaviour action = dataManager.GetEventBehaviour<SimActionBehaviour>(SimDataTypes.Actions, actionId);
        if (action != null)
        {
            ActiveState.SetupNewBehaviour(action);
        }
        return action;
    }

    public SimActionBehaviour CreateActionBehaviour(SimActionBehaviour source)
    {
        if (source == null)
        {
            return null;
        }
        // What gets set up is a clone, not the passed-in source. A null source gives null.
        SimActionBehaviour action = source.Clone() as SimActionBehaviour;
        ActiveState.SetupNewBehaviour(action);
        return action;
    }

    public SimEffectBehaviour CreateEffectBehaviour(int effectId)
    {
        SimEffectBehaviour effect = dataManager.GetEventBehaviour<SimEffectBehaviour>(SimDataTypes.Effects, effectId);
        if (effect != null)
        {
            ActiveState.SetupNewBehaviour(effect);
        }
        return effect;
    }

    /// <summary>
    /// An effect of a battle line may be tuned for that line; the tuned copy is used where there is one.
    /// </summary>
    public SimEffectBehaviour CreateEffectBehaviour(int effectId, int battleLineId)
    {
        if (battleLineId > 0)
        {
            List<SimEffectBehaviour> tuned = dataManager.GetTunableEffectsForBattleLine(battleLineId);
            if (tuned != null)
            {
                for (int i = 0; i < tuned.Count; i++)
                {
                    if (tuned[i] != null && tuned[i].id == effectId)
                    {
                        SimEffectBehaviour effect = tuned[i].Clone() as SimEffectBehaviour;
                        ActiveState.SetupNewBehaviour(effect);
                        return effect;
                    }
                }
            }
        }
        return CreateEffectBehaviour(effectId);
    }

    public IList<string> GetDebuffsAppliedByEffect(long id)
    {
        return dataManager.GetDebuffsAppliedByEffect(id);
    }

    public IEnumerable<int> GetEffectIdsAppliedByAbility(long id)
    {
        return dataManager.GetEffectIdsAppliedByAbility(id);
    }

    public bool IsEffectDOT(long id)
    {
        return dataManager.IsEffectDOT(id);
    }
    #endregion
}
