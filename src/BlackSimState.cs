/*
 * Holds the battle-side simulation state: wave counter, time-period availability flags, autoplay
 * status and targets, and a SimMatchReferee that runs the match rules. Each Tick fetches synchro
 * commands, runs pending commands, and lets the referee advance only when ShouldRunGame allows it.
 * RunGame loops the referee until it needs player input, the game ends or InterruptEvents is
 * called. It then ticks every sim object and runs internal commands before clearing finished
 * commands and removed objects. The copy constructor duplicates all of this so a cloned state
 * continues from the same point with its own referee.
 */
using System;
using System.Collections.Generic;
using GARLETOR;
using Lornetro;
using common.x.tinyjson;
using Newtonsoft.Json;

/// <summary>
/// OptIn means Newtonsoft serializes only members marked with JsonProperty.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BlackSimState : SimState
{
    public int elapsedTicksThisBattle;
    /// <summary>
    /// Reset to false at the start of every RunGame, and set by InterruptEvents to end the referee
    /// update loop early.
    /// </summary>
    public bool eventInvariant;
    // used to track what wave we are on
    public int currentWave;
    public bool pastTimePeriodAvailable;
    public bool presentTimePeriodAvailable;
    public bool futureTimePeriodAvailable;
    public bool enemyPastTimePeriodAvailable;
    public bool enemyPresentTimePeriodAvailable;
    public bool enemyFutureTimePeriodAvailable;

    public Lornetro.SimMatchReferee matchReferee = null;

    /// <summary>
    /// Source of instance ids for SetupNewBehaviour; it is carried over in the copy constructor.
    /// </summary>
    private int eventBehaviourInstanceCounter;
    public bool IsAutoplay { get; private set; }
    
    public int AutoplayPickedTarget; //Used to track the auto-selected target so we can determine if the player selected this themselves. If so, we don't want it to change which is why we need to track that
    public int AutoplayPickedTargetAlly; //Used to track the auto-selected target so we can determine if the player selected this themselves. If so, we don't want it to change which is why we need to track that
    public bool CheatPerfectAccuracy = false;
    public bool isDebug;

    /// <summary>
    /// Builds the referee from the same seed given to the base state, so a given seed reproduces
    /// the same match setup.
    /// </summary>
    public BlackSimState(int randomSeed, SimManager simManager, IFirstTurnDecider firstTurnDecider) 
        : base(randomSeed, simManager)
	{
        matchReferee = new SimMatchReferee(this, randomSeed, firstTurnDecider);
        currentWave = 0;
	}
	
    /// <summary>
    /// Expects source to be a BlackSimState; any other type throws at the cast.
    /// </summary>
    public BlackSimState(SimState source, SimManager simManager) : base(source, simManager)
    {
        BlackSimState blackSource = (BlackSimState)source;
        this.eventInvariant   = blackSource.eventInvariant;
        elapsedTicksThisBattle  = blackSource.elapsedTicksThisBattle;
        // The referee is cloned with this state as its owner rather than shared, so advancing the
        // copy does not change the source's match.
        matchReferee  = blackSource.matchReferee.Clone(this);
        currentWave = blackSource.currentWave;
        pastTimePeriodAvailable = blackSource.pastTimePeriodAvailable;
        presentTimePeriodAvailable = blackSource.presentTimePeriodAvailable;
        futureTimePeriodAvailable = blackSource.futureTimePeriodAvailable;
        enemyPastTimePeriodAvailable = blackSource.enemyPastTimePeriodAvailable;
        enemyPresentTimePeriodAvailable = blackSource.enemyPresentTimePeriodAvailable;
        enemyFutureTimePeriodAvailable = blackSource.enemyFutureTimePeriodAvailable;

        // Copying the counter lets ids handed out by the copy continue from the source's count
        // instead of restarting at 0.
        eventBehaviourInstanceCounter   = blackSource.eventBehaviourInstanceCounter;

        CheatPerfectAccuracy   = blackSource.CheatPerfectAccuracy;
        isDebug = blackSource.isDebug;

        // Autoplay
        IsAutoplay          = blackSource.IsAutoplay;
        AutoplayPickedTarget    = blackSource.AutoplayPickedTarget;
        AutoplayPickedTargetAlly    = blackSource.AutoplayPickedTargetAlly;
    }

    public override void PreObjectTick(SimManager simManager, fpInt32 tickTime)
    {
    }

    /// <summary>
    /// Order matters: commands are applied before the referee runs, so this tick's input is seen by
    /// the game. Objects tick after the game step, then internal commands run, and finished
    /// commands and removed objects are cleared only at the end.
    /// </summary>
    public override void Tick(SimManager simManager, fpInt32 tickTime)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;

        PreObjectTick( simManager,  tickTime);

        FetchSynchroCommands(simManager);

        RunCommands(simManager, pendingCommands, tickTime);

        // ShouldRunGame expects a BlackSimManager; the as cast yields null for any other manager
        // type.
        if( ShouldRunGame(blackSimManager) )
        {
            RunGame(blackSimManager);
        }

        for ( int i = 0; i < simObjects.Count; i++ )
        {
            simObjects[i].Tick();
        }

        RunCommands(simManager, pendingCommandsInternal, tickTime);

        ClearFinishedCommands(pendingCommandsInternal);
        ClearFinishedCommands(pendingCommands);
        ClearRemovedObjects();
        
    }

	/// <summary>
	/// Returns false before the game starts. It returns true when the referee is not waiting for
	/// actions, or when the current challenger is on autoplay or has no turn. If the referee waits
	/// on a human challenger who has the turn, it returns true only when that challenger has
	/// taunted or a SetTarget or TargetingUpdate command is pending. The additional-actions check
	/// uses the manager's active state's referee rather than this state's.
	/// </summary>
	private bool ShouldRunGame(BlackSimManager simManager)
	{
		if(!matchReferee.HasGameStarted)
		{
			return false;
		}
		
		// If the game is waiting for actions, and there are actions needed to be done, then run the game
		// (used for multiple additional things from an ability for the agent)
		if(matchReferee.IsWaitingForActions && simManager.ActiveState.matchReferee.hasAgentsWithAdditionalActions)
		{
			return true;
		}

		// If the player's turn, don't rerun the sim unless we have commands to execute
		if(matchReferee.IsWaitingForActions && !simManager.GetCurrentTurnChallenger().IsAutoplay() && simManager.GetCurrentTurnChallenger().HasTurn())
        {
            // Need to rerun the sim if we have the Taunt status.
            if ( simManager.GetCurrentTurnChallenger().HasTaunted() )
            {
                return true;
            }

            for(int i = 0; i < pendingCommands.Count; i++)
            {
                if (pendingCommands[i].CommandType == (int)SimCommandLogEntry.CommandTypes.SetTarget)
                {
                    return true;
                }

                else if (pendingCommands[i].CommandType == (int)SimCommandLogEntry.CommandTypes.TargetingUpdate)
                {
                    return true;
                }
            }
		}
		else
		{
			// If the AI turn, rerun the sim
			return true;
		}
	
		return false;
	}

	/// <summary>
	/// The do-while always makes at least one Update call. Events are processed once, after the
	/// loop ends, rather than after each update.
	/// </summary>
	private void RunGame(BlackSimManager simManager)
	{    
		eventInvariant = false;

		matchReferee.ClearTempData();

        matchReferee.CreateLog();
		do
		{
			matchReferee.Update(simManager);
		} while(!eventInvariant && !matchReferee.IsWaitingForActions && !matchReferee.IsGameOver);

		matchReferee.ProcessEvents(simManager);
	}

    public void StartGame()
    {	
        matchReferee.StartGame();
    }

    public void InterruptEvents()
    {
        eventInvariant = true;
    }
    
    /// <summary>
    /// isEnd defaults to true, and the call is passed straight to the referee.
    /// </summary>
    public void InsertInteractionResult( BlackSimManager simManager, int result, bool isEnd = true )
    {
        matchReferee.InsertInteractionResult( simManager, result, isEnd );
    }

    public void SetupNewBehaviour( Lornetro.SimEventBehaviour behaviour )
    {
        // Post-increment: the first behaviour gets id 0, the next 1, and so on.
        behaviour.instanceId = eventBehaviourInstanceCounter++;
    }

    public void CleanUpAfterObjectDeath( BlackSimManager simManager, int deadId )
    {
    }
    
    /// <summary>
    /// Only in single-player: when the dead agent's faction challenger is no longer alive and has
    /// no player control, the manager is asked to check for the next wave.
    /// </summary>
    public void CheckForScenarioUpdate( BlackSimManager simManager, SimPlayerAgent deadAgent )
    {
        if(!simManager.GetPlayerChallengerByFaction(deadAgent.faction, false).IsAlive() && !simManager.IsMultiplayer && !simManager.GetPlayerChallengerByFaction(deadAgent.faction, false).IsAnyPlayerControl()) {
            UnityEngine.Debug.Log("check next wave called from sim manager");
            simManager.CheckNextWave(deadAgent);
        }
    }

    public void SetAttackTarget( int sourceId, int desiredTargetId )
	{
	}

    /// <summary>
    /// Scanning from the last index down means the lowest-index match is assigned last. The first
    /// matching challenger in array order wins, and null is returned if none match. With
    /// chooseOpponent, any challenger of a different faction counts.
    /// </summary>
    public SimPlayerChallenger GetChallengerForFaction( FactionType faction, bool chooseOpponent = false )
    {
        SimPlayerChallenger ret = null;
        for( int i = matchReferee.playerChallengers.Length - 1; i >= 0; i--)
        {
            if (chooseOpponent && matchReferee.playerChallengers[i].faction != faction)
            {
                ret = matchReferee.playerChallengers[i];
            }
            else if ( !chooseOpponent && matchReferee.playerChallengers[i].faction == faction)
            {
                ret = matchReferee.playerChallengers[i];
            }
        }

        return ret;
    }

    public SimPlayerChallenger GetCurrentTurnChallenger()
    {
        // PlayerTurn is used directly as an index into playerChallengers.
        return matchReferee.playerChallengers[matchReferee.PlayerTurn];
    }

    /// <summary>
    /// challengerId defaults to -1, which picks the local player; any id of 0 or more is looked up
    /// instead. Turning autoplay on switches a player-controlled opponent to AI as well. Turning it
    /// off restores only the chosen player to Player control and leaves the opponent as it was.
    /// </summary>
    public void ChangeAutoplayState( BlackSimManager simManager, bool isOn, int challengerId = -1 )
    {
        this.IsAutoplay = isOn;

        var localPlayer = challengerId >= 0 ? simManager.GetPlayerChallengerById(challengerId) : simManager.GetLocalPlayerChallenger();
        var oppPlayer = simManager.GetPlayerChallengerByFaction(localPlayer.faction, true);

        if( IsAutoplay )
        {
            localPlayer.controlType = ControlType.AI;

            localPlayer.OrderAgentsForAttack();
            localPlayer.PrepareAutoPlayIndexes();

            // When local player has autoplay, a player-controlled opponent is switched to AI as well.
            if (oppPlayer.IsAnyPlayerControl())
            {
                oppPlayer.controlType = ControlType.AI;

                oppPlayer.OrderAgentsForAttack();
                oppPlayer.PrepareAutoPlayIndexes();
            }
        }
        else
        {
            localPlayer.controlType = ControlType.Player;
        }

        BlackSimEvent ev = new BlackSimEvent (BlackSimEvent.Type.AutoplayStateChanged, null, null, 0);
		// iData[0] is 1 when the manager's active state has autoplay on. iData[1] is 1 when that
		// state's current-turn challenger belongs to the player's faction.
		ev.iData = new int[2] { ( simManager.ActiveState.IsAutoplay == true ) ? 1 : 0, simManager.ActiveState.GetCurrentTurnChallenger().faction == simManager.GetPlayerFaction() ? 1 : 0 };
		simManager.AddSimEvent(ev);
    }

    /// <summary>
    /// Flags are only ever set to true, never cleared. An empty list leaves them unchanged, and
    /// duplicate entries have no extra effect.
    /// </summary>
    public void SetAvailablePeriods(List<SimTimePeriods> availablePeriods)
    {
        foreach(SimTimePeriods time in availablePeriods)
        {
            if(time == SimTimePeriods.Past)
            {
                this.pastTimePeriodAvailable = true;
            }
            else if(time == SimTimePeriods.Present)
            {
                this.presentTimePeriodAvailable = true;
            }
            else if(time == SimTimePeriods.Future)
            {
                this.futureTimePeriodAvailable = true;
            }
        }
    }
    
    /// <summary>
    /// Same rule as SetAvailablePeriods, applied to the enemy flags.
    /// </summary>
    public void SetEnemyAvailblePeriods(List<SimTimePeriods> availablePeriods)
    {
        foreach(SimTimePeriods time in availablePeriods)
        {
            if(time == SimTimePeriods.Past)
            {
                this.enemyPastTimePeriodAvailable = true;
            }
            else if(time == SimTimePeriods.Present)
            {
                this.enemyPresentTimePeriodAvailable = true;
            }
            else if(time == SimTimePeriods.Future)
            {
                this.enemyFutureTimePeriodAvailable = true;
            }
        }
    }

    public override string ToJson()
    {
        // Only the sim object list is dumped; the state's own fields are not included in this
        // JSON.
        string simJson = JSON.Dump(simObjects, EncodeOptions.None);
        
        return simJson;
    }
	
}
