/*
 * Tracks up to three star objectives for a quest match. AddQuestObjectives loads the quest's three
 * star types and thresholds, pairs each with the evaluation handler registered in the constructor,
 * and seeds currentStates and lastStates with completion stored from earlier matches. Each handler
 * compares a StatsManager stat with the objective's value and records the outcome through
 * HandleStateChange, which updates both the objective's state string and its currentStates slot.
 * CheckActiveObjectivesCompletion runs every handler and returns the objectives whose flag
 * flipped; each public getter calls it first, so reads reflect the latest stats. GetObjectiveStats
 * reports the raw stat behind each objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

public partial class SimObjectiveManager 
{
  /// <summary>
  /// Fixes the length of currentStates and lastStates; the quest setup and GetNumObjectivesComplete
  /// both assume exactly three slots, star1 to star3.
  /// </summary>
  private const int maxObjectives = 3;
  
  /// <summary>
  /// String values for TrackedObjective.state; the two success values separate completion carried
  /// over from a previous match from completion earned in this one, and IsComplete accepts either.
  /// </summary>
  public class ObjectiveState 
  {
    public const string Incomplete = "Incomplete";
    public const string SuccessPrevMatch = "SuccessPrevMatch";
    public const string SuccessThisMatch = "SuccessThisMatch";
    public const string Failure = "Failure";
  }

  public partial class TrackedObjective
  {
    /// <summary>
    /// Slot of this objective in currentStates and lastStates, 0 to 2 matching star1 to star3.
    /// </summary>
    public readonly int index;
    /// <summary>
    /// Threshold compared with the stat: a minimum for most types, a maximum for TurnsUsed and
    /// SecondsTaken.
    /// </summary>
    public readonly int value;
    public string state = ObjectiveState.Incomplete;
    
    public TrackedObjective(int index, SimObjectiveType objectiveType, int value, string startState, bool complete)
    {
      this.index = index;
      this.objectiveType = objectiveType;
      this.value = value;
      // Already-completed objectives start as SuccessPrevMatch regardless of the handler's start
      // state, so IsComplete is true before any evaluation.
      this.state = complete ? SimObjectiveManager.ObjectiveState.SuccessPrevMatch : startState;
    }

    public bool IsComplete
    {
      get { return state == ObjectiveState.SuccessPrevMatch || state == ObjectiveState.SuccessThisMatch; }
    }
  }
  /// <summary>
  /// Registry entry per objective type: the evaluator invoked by CheckActiveObjectivesCompletion
  /// and the state a new TrackedObjective starts in.
  /// </summary>
  private class ObjectiveHandler
  {
    public System.Action<TrackedObjective> evaluationHandler;
    public string startState = ObjectiveState.Incomplete;
    public bool sendEvents;
  }
  /// <summary>
  /// Per-slot completion flags; CheckActiveObjectivesCompletion copies each into lastStates before
  /// re-evaluating so it can detect which slots flipped. Both stay null until AddQuestObjectives
  /// runs, so the getters need it called first.
  /// </summary>
  private bool[] currentStates;
  private bool[] lastStates;
  
  private List<TrackedObjective> activeObjectives;
  /// <summary>
  /// Reused result list of CheckActiveObjectivesCompletion; it is cleared on every call, so a
  /// caller holding the returned list sees its contents replaced by the next evaluation.
  /// </summary>
  private List<TrackedObjective> changedObjectives; 
  
  private StatsManager statsManager;
  
  public SimObjectiveManager(StatsManager statsManager)
  {
    this.activeObjectives = new List<TrackedObjective>();
    this.changedObjectives = new List<TrackedObjective>();
    this.objectiveHandlers = new Dictionary<SimObjectiveType, ObjectiveHandler>();
    
    this.statsManager = statsManager;

    AddHandler(SimObjectiveType.UsedSpecialMove, OnObjectiveUsedSpecialMove, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.PerfectHits, OnObjectivePerfectHits, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.EnemiesKilledWithSpecial, OnObjectiveEnemiesKilledWithSpecial, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.UsedSummonAbility, OnObjectiveUsedSummonAbility, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.UsedOnlyBasicAbility, OnObjectiveUsedOnlyBasicAbility, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.SurvivedWithAllies, OnObjectiveSurvivedWithAllies, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.UsedBasicAbility, OnObjectiveUsedBasicAbility, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.UsedEnergyAbility, OnObjectiveUsedEnergyAbility, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.UsedTalismanAbility, OnObjectiveUsedTalismanAbility, ObjectiveState.Incomplete);
    // Turn, time and health objectives start in Failure, so a failing evaluation matches the
    // current state and HandleStateChange leaves them untouched; the others start Incomplete and
    // move to Failure on their first failing check.
    AddHandler(SimObjectiveType.TurnsUsed, OnObjectiveTurnsUsed, ObjectiveState.Failure);
    AddHandler(SimObjectiveType.SecondsTaken, OnObjectiveSecondsTaken, ObjectiveState.Failure);
    AddHandler(SimObjectiveType.BossesKilledWithSpecial, OnObjectiveBossesKilledWithSpecial, ObjectiveState.Incomplete);
    AddHandler(SimObjectiveType.HealthPercentageOnWin, OnObjectiveHealthPercentageOnWin, ObjectiveState.Failure);
  }

  public bool StatesChanged
  {
    get { return this.lastStates != this.currentStates; } 
  }
  
  private void AddHandler(SimObjectiveType objectiveType, System.Action<TrackedObjective> evaluationHandler, string startState)
  {
    // Dictionary.Add throws ArgumentException if the same type is registered twice.
    this.objectiveHandlers.Add(objectiveType,
    new ObjectiveHandler
    {
      evaluationHandler = evaluationHandler,
      startState = startState
    });
  }
  
  public void AddQuestObjectives(SimDataManager dataManager, int questId)
  {
    this.currentStates = new bool[maxObjectives];
    this.lastStates = new bool[maxObjectives];

    object dungeonObj;
    // The as cast below yields null when the entry is not a SimQuestDefinition; that case, event
    // worlds and regular dungeons all return early with no active objectives and all three flags
    // false.
    dungeonObj = dataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest)[questId];
    SimQuestDefinition dungeon;
    dungeon = dungeonObj as SimQuestDefinition;
    if ((dungeon==null) || blackcomb.common.services.quest.BlackcombQuestValidator.IsEventWorld(dungeon) || (blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon(dungeon))) 
    {
      return;
    }
    // Fills the three slots with the completion already stored for this quest, fetched through the
    // online quest client.
    dungeon.GetObjectives(
      BlackcombOnlineManager.Instance.Client.QuestClient,
      out this.currentStates
        [0]
      , 
      out this.currentStates
        [1]
      , 
      out this.currentStates
        [2]);

    // A star type with no registered handler makes this lookup throw KeyNotFoundException.
    ObjectiveHandler handler = this.objectiveHandlers[dungeon.star1Type];
    this.activeObjectives.Add(new TrackedObjective(0, dungeon.star1Type, dungeon.star1Value, handler.startState, this.currentStates[0]));
    // lastStates is set equal to currentStates so the first CheckActiveObjectivesCompletion
    // reports only changes made during the match, not stored completion.
    this.lastStates[0] = this.currentStates[0] = (this.currentStates[0] || handler.startState == ObjectiveState.SuccessPrevMatch || handler.startState == ObjectiveState.SuccessThisMatch);
    
    handler = this.objectiveHandlers[dungeon.star2Type];
    this.activeObjectives.Add(new TrackedObjective(1, dungeon.star2Type, dungeon.star2Value, handler.startState, this.currentStates[1]));
    this.lastStates[1] = this.currentStates[1] = (this.currentStates[1] || handler.startState == ObjectiveState.SuccessPrevMatch || handler.startState == ObjectiveState.SuccessThisMatch);
    
    handler = this.objectiveHandlers[dungeon.star3Type];
    this.activeObjectives.Add(new TrackedObjective(2, dungeon.star3Type, dungeon.star3Value, handler.startState, this.currentStates[2]));
    this.lastStates[2] = this.currentStates[2] = (this.currentStates[2] || handler.startState == ObjectiveState.SuccessPrevMatch || handler.startState == ObjectiveState.SuccessThisMatch);
    
  }
  
  public List<TrackedObjective> CheckActiveObjectivesCompletion(bool ignoreStateChange = false)
  {
    // evaluate objectives after gameplay state (ie. battle end, config end, reward end) has been changed
    for (int i = 0; i < this.activeObjectives.Count; i++)
    {
      // The snapshot is taken per slot just before its handler runs; a handler writes only
      // currentStates at its own objective's index.
      this.lastStates[i] = this.currentStates[i];
      
      TrackedObjective objective = this.activeObjectives[i];
      ObjectiveHandler handler = this.objectiveHandlers[objective.objectiveType];
      handler.evaluationHandler(objective);

    }
    
    this.changedObjectives.Clear();
    for (int i = 0; i < this.activeObjectives.Count; i++)
    {
      // Example: slot 1 was false and its handler saw success and set it true, so objective 1 is
      // returned; an unchanged slot is not.
      if (this.currentStates[i] != this.lastStates[i])
      {
        this.changedObjectives.Add(this.activeObjectives[i]);
      }
    }

    return this.changedObjectives;
  }

  public bool GetObjectiveState(int index)
  {
    // Out-of-range indices return false without running any evaluation.
    if (index >= 0 && index < this.currentStates.Length)
    {
      CheckActiveObjectivesCompletion(true);
      return this.currentStates[index];
    }
    
    return false;
  }

  public bool[] GetObjectiveStates()
  {
    CheckActiveObjectivesCompletion(true);
    
    // Returns the live field array, so later evaluations change what the caller holds.
    return this.currentStates;
  }

  public int GetNumObjectivesComplete()
  {
    CheckActiveObjectivesCompletion(true);
    
    // Counts the true flags in the three fixed slots, e.g. true, false, true gives 2.
    int completedObjectives=(this.currentStates[0]?1:0)+(this.currentStates[1]?1:0)+(this.currentStates[2]?1:0);
    return completedObjectives;
  }

  public online.common.services.Stat[] GetObjectiveStats()
  {
    //we need to call CheckActiveObjectivesCompletion so that NetManager to query an updated
    //current objective state
    CheckActiveObjectivesCompletion(true);
    
    List<online.common.services.Stat> stats=new List<online.common.services.Stat>();
    // One Stat per active objective, named after its type; the array is empty when the quest added
    // no objectives.
    for (int i = 0; i < activeObjectives.Count; i++)
    {
      stats.Add(new online.common.services.Stat()
      {
        name=activeObjectives[i].objectiveType.ToString(),
        value=GetStatValueForObjective(activeObjectives[i])
      });
    }
    return stats.ToArray();
  }

  /// <summary>
  /// Maps an objective to the raw number reported for it, reading the same stats its evaluator
  /// uses.
  /// </summary>
  private int GetStatValueForObjective(TrackedObjective objective)
  {
    switch (objective.objectiveType)
    {
        
      case SimObjectiveType.None:
      case SimObjectiveType.Invalid:
        return 0;

      case SimObjectiveType.UsedSpecialMove:
        return statsManager.GetStat(StatsManager.SimStatType.SpecialMoves);
        
      case SimObjectiveType.PerfectHits:
        return statsManager.GetStat(StatsManager.SimStatType.PerfectHits);
        
      case SimObjectiveType.EnemiesKilledWithSpecial:
        return statsManager.GetStat(StatsManager.SimStatType.EnemiesKilledWithSpecial);
        
      case SimObjectiveType.UsedSummonAbility:
        return statsManager.GetStat(StatsManager.SimStatType.SummonAbilitiesUsed);
        
      // Encodes the all-or-nothing check as a number: value + 1 when no energy, talisman, summon
      // or special use occurred, otherwise -1, e.g. value 0 reports 1 or -1.
      case SimObjectiveType.UsedOnlyBasicAbility:
        return (statsManager.GetStat(StatsManager.SimStatType.EnergyAbilitiesUsed) <= 0 &&
          statsManager.GetStat(StatsManager.SimStatType.TalismanAbilitiesUsed) <= 0 &&
          statsManager.GetStat(StatsManager.SimStatType.SummonAbilitiesUsed) <= 0 &&
          statsManager.GetStat(StatsManager.SimStatType.SpecialMoves) <= 0) ? objective.value + 1 : -1;
        
      // Allies still standing: created 5, killed 3, revived 1 reports 3.
      case SimObjectiveType.SurvivedWithAllies:
        return statsManager.GetStat(StatsManager.SimStatType.AlliesCreated) -
          statsManager.GetStat(StatsManager.SimStatType.AlliesKilled) +
          statsManager.GetStat(StatsManager.SimStatType.Revives);
        
      case SimObjectiveType.UsedBasicAbility:
        return statsManager.GetStat(StatsManager.SimStatType.BasicAbilitiesUsed);
        
      case SimObjectiveType.UsedEnergyAbility:
        return statsManager.GetStat(StatsManager.SimStatType.EnergyAbilitiesUsed);
        
      case SimObjectiveType.UsedTalismanAbility:
        return statsManager.GetStat(StatsManager.SimStatType.TalismanAbilitiesUsed);
        
      case SimObjectiveType.TurnsUsed:
        return statsManager.GetStat(StatsManager.SimStatType.TurnsTaken);
        
      // Reports stored end minus start time, e.g. 130 - 100 = 30; the evaluator instead measures
      // from the start to the current Time.time.
      case SimObjectiveType.SecondsTaken:
        return statsManager.GetStat(StatsManager.SimStatType.TimeEnded) - statsManager.GetStat(StatsManager.SimStatType.TimeStarted);
        
      case SimObjectiveType.BossesKilledWithSpecial:
        return statsManager.GetStat(StatsManager.SimStatType.BossesKilledWithSpecial);
        
      case SimObjectiveType.HealthPercentageOnWin:
        return statsManager.GetStat(StatsManager.SimStatType.WinHealthPercentage);
        
      // Types not listed fall through to the final return of 0.
      default:
        break;
    }
    return 0;
  }
  
  /// <summary>
  /// Picks the state for the outcome and returns early when the objective already holds it, so
  /// repeated evaluations with the same outcome leave currentStates alone; otherwise it writes both
  /// the flag and the state string, e.g. SuccessPrevMatch with success becomes SuccessThisMatch
  /// with the flag true.
  /// </summary>
  private void HandleStateChange(TrackedObjective objective, bool success, string stateSuccess, string stateFailure)
  {
    string state = success ? stateSuccess : stateFailure;
    if (objective.state == state)
      return;
    
    this.currentStates[objective.index] = success;
    objective.state = state;
  }
  
  private void OnObjectiveUsedSpecialMove(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.SpecialMoves) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectivePerfectHits(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.PerfectHits) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveEnemiesKilledWithSpecial(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.EnemiesKilledWithSpecial) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveUsedSummonAbility(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.SummonAbilitiesUsed) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  /// <summary>
  /// Succeeds only while all four non-basic counts stay at or below zero; any single use moves it
  /// to Failure.
  /// </summary>
  private void OnObjectiveUsedOnlyBasicAbility(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.EnergyAbilitiesUsed) <= 0 &&
      statsManager.GetStat(StatsManager.SimStatType.TalismanAbilitiesUsed) <= 0 &&
      statsManager.GetStat(StatsManager.SimStatType.SummonAbilitiesUsed) <= 0 &&
      statsManager.GetStat(StatsManager.SimStatType.SpecialMoves) <= 0;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  /// <summary>
  /// Survivors are created minus killed plus revived allies, e.g. 4 - 2 + 1 = 3 meets a value of 3.
  /// </summary>
  private void OnObjectiveSurvivedWithAllies(TrackedObjective objective)
  {
    int numSurvived = 
      statsManager.GetStat(StatsManager.SimStatType.AlliesCreated) -
      statsManager.GetStat(StatsManager.SimStatType.AlliesKilled) +
      statsManager.GetStat(StatsManager.SimStatType.Revives);

    bool success = numSurvived >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveUsedBasicAbility(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.BasicAbilitiesUsed) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveUsedEnergyAbility(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.EnergyAbilitiesUsed) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveUsedTalismanAbility(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.TalismanAbilitiesUsed) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  /// <summary>
  /// Turns are an upper bound: 8 turns with value 10 succeeds, and a later count of 12 flips it to
  /// Failure.
  /// </summary>
  private void OnObjectiveTurnsUsed(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.TurnsTaken) <= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveSecondsTaken(TrackedObjective objective)
  {
    // Elapsed whole seconds since the recorded start, e.g. Time.time 95.7 floors to 95, minus a
    // start of 40 gives 55, which succeeds for value 60.
    int numSeconds = Mathf.FloorToInt(Time.time) - statsManager.GetStat(StatsManager.SimStatType.TimeStarted);
    bool success = numSeconds <= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveBossesKilledWithSpecial(TrackedObjective objective)
  {
    bool success = statsManager.GetStat(StatsManager.SimStatType.BossesKilledWithSpecial) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }

  private void OnObjectiveHealthPercentageOnWin(TrackedObjective objective)
  {
    // Skipped until BattleEnded reaches 1, so the objective keeps its Failure start state for the
    // whole battle.
    if (statsManager.GetStat(StatsManager.SimStatType.BattleEnded) < 1)
      return;
    bool success = statsManager.GetStat(StatsManager.SimStatType.WinHealthPercentage) >= objective.value;
    this.HandleStateChange(objective, success, ObjectiveState.SuccessThisMatch, ObjectiveState.Failure);
  }
}
