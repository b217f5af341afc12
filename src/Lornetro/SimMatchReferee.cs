/*
 * Drives a turn-based match as a state machine: StartGame picks the first side, then each Update
 * runs the step that updateState names and sets the next one. A wave runs BeginWave, then team
 * turns. Each team turn is StartTurn, then PrepareActions, InvokeActions, UpdateActions and
 * EndAgentTurn for each agent, looping back to PrepareActions while the side has turns left;
 * EndTurn then passes playerTurn to the opponent. playerTurn indexes playerChallengers, whose ids
 * SetChallengers makes equal to their positions. Deaths or a quit lead to EndGame, which fixes
 * matchState and sends GameEnded.
 */
using System.Collections.Generic;
using GARLETOR;

namespace Lornetro
{
    /// <summary>
    /// Runs the match: whose team has the turn, which agent acts, when effects tick, and who has won.
    /// Each Update does one step; the state loops over Update until it waits for a player or the game ends.
    /// </summary>
    public class SimMatchReferee
    {
        /// <summary>
        /// Indexed by challenger id. SetChallengers makes each id equal its index, and playerTurn,
        /// OpponentOf and FindChallenger rely on that.
        /// </summary>
        public SimPlayerChallenger[] playerChallengers = new SimPlayerChallenger[0];

        /// <summary>
        /// Counts team turns over the whole match. StartTurn grants energy only when this is above
        /// zero, so the very first team turn gets none.
        /// </summary>
        public int teamTurnCounter;
        /// <summary>
        /// Agent turns finished in the current team turn; reset by BeginWave and EndTurn.
        /// </summary>
        public int agentTurnCounter;
        /// <summary>
        /// Grows when the turn passes back to firstTurnPlayer, that is, once both sides have had a
        /// turn.
        /// </summary>
        public int roundCounter;
        public bool hasAgentsWithAdditionalActions;

        private readonly BlackSimState simState;
        private readonly IFirstTurnDecider firstTurnDecider;
        private readonly int randomSeed;

        /// <summary>
        /// Index into playerChallengers of the side acting now.
        /// </summary>
        private int playerTurn;
        private int firstTurnPlayer;
        /// <summary>
        /// The step the next Update runs; each step method sets it before returning.
        /// </summary>
        private UpdateStates updateState = UpdateStates.StartGame;
        private MatchState matchState = MatchState.InProgress;
        /// <summary>
        /// -1 while nobody has quit; any id from 0 up makes CheckForGameOver return true.
        /// </summary>
        private int quitPlayerId = -1;
        /// <summary>
        /// False until BeginWave runs, so CheckForGameOver cannot end the match on deaths before
        /// the wave's agents are reset.
        /// </summary>
        private bool waveStarted;

        /// <summary>
        /// Round and wave-ended data attached to each AgentTurnComplete event; CreateLog replaces
        /// it with a fresh log carrying the current round.
        /// </summary>
        private SimMatchRefereeUpdateLog log = new SimMatchRefereeUpdateLog();

        public SimMatchReferee(BlackSimState simState, int randomSeed, IFirstTurnDecider firstTurnDecider)
        {
            this.simState = simState;
            this.randomSeed = randomSeed;
            this.firstTurnDecider = firstTurnDecider;
        }

        /// <summary>
        /// Used by Clone. Scalar state is copied, the log is a new object with the same two fields,
        /// and each challenger is cloned with the new state and this new referee.
        /// </summary>
        private SimMatchReferee(BlackSimState simState, SimMatchReferee source)
        {
            this.simState = simState;
            randomSeed = source.randomSeed;
            firstTurnDecider = source.firstTurnDecider;
            teamTurnCounter = source.teamTurnCounter;
            agentTurnCounter = source.agentTurnCounter;
            roundCounter = source.roundCounter;
            hasAgentsWithAdditionalActions = source.hasAgentsWithAdditionalActions;
            playerTurn = source.playerTurn;
            firstTurnPlayer = source.firstTurnPlayer;
            updateState = source.updateState;
            matchState = source.matchState;
            quitPlayerId = source.quitPlayerId;
            waveStarted = source.waveStarted;
            HasGameStarted = source.HasGameStarted;
            IsWaitingForActions = source.IsWaitingForActions;
            IsGameOver = source.IsGameOver;
            log = new SimMatchRefereeUpdateLog { waveEnded = source.log.waveEnded, roundCounter = source.log.roundCounter };
            playerChallengers = new SimPlayerChallenger[source.playerChallengers.Length];
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                playerChallengers[i] = source.playerChallengers[i].Clone(simState, this);
            }
        }

        /// <summary>
        /// Returns a referee bound to the given simState that carries this one's turn, wave and
        /// result state.
        /// </summary>
        public SimMatchReferee Clone(BlackSimState simState)
        {
            return new SimMatchReferee(simState, this);
        }

        public bool HasGameStarted { get; private set; }

        /// <summary>
        /// Set when the acting side has no action ready. It is cleared by StartNextWave,
        /// ClearTempData and EndGame.
        /// </summary>
        public bool IsWaitingForActions { get; private set; }

        /// <summary>
        /// Set only by EndGame and cleared by RevivePlayer.
        /// </summary>
        public bool IsGameOver { get; private set; }

        public int PlayerTurn
        {
            get { return playerTurn; }
        }

        public UpdateStates CurrentUpdateStates
        {
            get { return updateState; }
        }

        public int QuitPlayerId
        {
            get { return quitPlayerId; }
        }

        public MatchState GetMatchState()
        {
            return matchState;
        }

        /// <summary>
        /// Keeps the array as given and renumbers each challenger's id to its index.
        /// </summary>
        public void SetChallengers(SimPlayerChallenger[] challengers)
        {
            playerChallengers = challengers;
            for (int i = 0; i < challengers.Length; i++)
            {
                challengers[i].id = i;
            }
        }

        private SimPlayerChallenger CurrentChallenger
        {
            get { return playerChallengers[playerTurn]; }
        }

        private SimPlayerChallenger OpponentChallenger
        {
            get { return playerChallengers[OpponentOf(playerTurn)]; }
        }

        /// <summary>
        /// With two challengers this returns 1 - id, so 0 maps to 1 and 1 maps to 0. With one
        /// challenger the side is its own opponent, so OpponentChallenger returns the current side.
        /// </summary>
        private int OpponentOf(int challengerId)
        {
            return playerChallengers.Length > 1 ? 1 - challengerId : challengerId;
        }

        /// <summary>
        /// The sim manager of the side whose turn it is, used where no manager is passed in.
        /// </summary>
        private BlackSimManager SimManager
        {
            get { return CurrentChallenger.simManager; }
        }

        /// <summary>
        /// Does nothing once the game has started, and needs the challengers already set. The first
        /// turn goes to Team1's challenger when there is no decider or the decider says the local
        /// player goes first; otherwise it goes to Team1's opponent. For example, Team1 at id 0
        /// with a false roll gives the first turn to 1.
        /// </summary>
        public void StartGame()
        {
            if (HasGameStarted)
            {
                return;
            }
            BlackSimManager simManager = SimManager;
            bool localFirst = firstTurnDecider == null || firstTurnDecider.LocalPlayerHasFirstTurn(simManager);
            // The roll is Team1's: the local player's in a quest or async PvP, the host's on both devices of a real-time match.
            int team1Id = simManager.GetPlayerChallengerByFaction(FactionType.Team1).id;
            firstTurnPlayer = localFirst ? team1Id : OpponentOf(team1Id);
            playerTurn = firstTurnPlayer;
            HasGameStarted = true;
            // The next Update begins the first wave through BeginWave.
            updateState = UpdateStates.StartGame;
        }

        /// <summary>
        /// Makes the next Update start a wave again. waveStarted is cleared so that deaths from the
        /// last wave cannot end the match before the new wave's agents are reset.
        /// </summary>
        public void StartNextWave(int challengerId)
        {
            updateState = UpdateStates.StartNextWaveState;
            waveStarted = false;
            log.waveEnded = false;
            IsWaitingForActions = false;
        }

        /// <summary>
        /// Clears only the waiting flag; PrepareActions sets it again if the acting side still has
        /// no action chosen.
        /// </summary>
        public void ClearTempData()
        {
            IsWaitingForActions = false;
        }

        public void CreateLog()
        {
            log = new SimMatchRefereeUpdateLog { roundCounter = roundCounter };
        }

        /// <summary>
        /// Fires death handling for every challenger, then ends the game if a side is beaten.
        /// Unlike Update, it checks for game over even while a next wave is pending.
        /// </summary>
        public void ProcessEvents(BlackSimManager simManager)
        {
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                playerChallengers[i].TriggerDeadAgents();
            }
            if (!IsGameOver && CheckForGameOver())
            {
                EndGame(simManager);
            }
        }

        /// <summary>
        /// One step per call, with these guards in order: do nothing after game over; while a next
        /// wave is pending, only interrupt events; end the game if CheckForGameOver holds.
        /// Otherwise it runs the step that updateState names.
        /// </summary>
        public void Update(BlackSimManager simManager)
        {
            if (IsGameOver)
            {
                return;
            }
            if (simManager.IsNextWavePending)
            {
                simState.InterruptEvents();
                return;
            }
            if (CheckForGameOver())
            {
                EndGame(simManager);
                return;
            }

            switch (updateState)
            {
                case UpdateStates.StartGame:
                case UpdateStates.StartNextWaveState:
                    BeginWave(simManager);
                    break;
                case UpdateStates.StartTurn:
                    StartTurn(simManager);
                    break;
                case UpdateStates.PrepareActions:
                    PrepareActions(simManager);
                    break;
                case UpdateStates.InvokeActions:
                    InvokeActions(simManager);
                    break;
                case UpdateStates.UpdateActions:
                    UpdateActions(simManager);
                    break;
                case UpdateStates.EndAgentTurn:
                    EndAgentTurn(simManager);
                    break;
                case UpdateStates.EndTurn:
                    EndTurn(simManager);
                    break;
                case UpdateStates.GameOver:
                    EndGame(simManager);
                    break;
            }
        }

        /// <summary>
        /// All sides' agents are reset before any passive effects are added, so each side's
        /// passives are added against the other side's already reset agents. Autoplay sides also
        /// order their agents and prepare their indexes.
        /// </summary>
        private void BeginWave(BlackSimManager simManager)
        {
            // Read before updateState changes: StartGame gives InitialWave, and StartNextWaveState
            // gives BeginNextWave.
            bool initial = updateState == UpdateStates.StartGame;
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                playerChallengers[i].ResetAgents();
            }
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                playerChallengers[i].AddPassiveEffects(playerChallengers[OpponentOf(i)]);
                if (playerChallengers[i].IsAutoplay())
                {
                    playerChallengers[i].OrderAgentsForAttack();
                    playerChallengers[i].PrepareAutoPlayIndexes();
                }
            }
            waveStarted = true;
            agentTurnCounter = 0;
            BlackSimEvent waveEvent = new BlackSimEvent(initial ? BlackSimEvent.Type.InitialWave : BlackSimEvent.Type.BeginNextWave, null, null, playerTurn);
            // Event data is [playerTurn, current wave].
            waveEvent.iData = new int[] { playerTurn, simManager.GetCurrentWave() };
            simManager.AddSimEvent(waveEvent);
            updateState = UpdateStates.StartTurn;
            // The wave's intro plays before the first turn starts (its playback ticks the sim again).
            simState.InterruptEvents();
        }

        /// <summary>
        /// Starts the team turn of playerTurn in this order: turn start, energy (skipped while
        /// teamTurnCounter is 0), cooldown, effect ticks, then the refresh and prepare events, both
        /// carrying [playerTurn, faction].
        /// </summary>
        private void StartTurn(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;
            SimPlayerChallenger opponent = OpponentChallenger;

            current.StartTurn();
            if (teamTurnCounter > 0)
            {
                current.AddEnergy(current.energyIncrement);
            }
            current.ReduceEddieCooldown();

            UpdateTurnEffects(simManager, current, opponent);

            BlackSimEvent refreshEvent = new BlackSimEvent(BlackSimEvent.Type.TurnStartRefresh, null, null, playerTurn);
            refreshEvent.iData = new int[] { playerTurn, (int)current.faction };
            simManager.AddSimEvent(refreshEvent);

            BlackSimEvent prepareEvent = new BlackSimEvent(BlackSimEvent.Type.TurnPrepare, null, null, playerTurn);
            prepareEvent.iData = new int[] { playerTurn, (int)current.faction };
            simManager.AddSimEvent(prepareEvent);

            updateState = UpdateStates.PrepareActions;
        }

        // Effects on the team whose turn it is tick now, and so do the effects that this team cast on the other side.
        private void UpdateTurnEffects(BlackSimManager simManager, SimPlayerChallenger current, SimPlayerChallenger opponent)
        {
            // Both sides tick with current.faction passed. The opposing side ticks only the
            // TurnAlly expire type.
            string[] ownTypes = new string[] { SimBehaviourComponent.NoExpireType, SimBehaviourComponent.ConditionExpireType, SimBehaviourComponent.TurnAllyExpireType, SimBehaviourComponent.TurnEnemyExpireType };
            string[] castTypes = new string[] { SimBehaviourComponent.TurnAllyExpireType };

            current.ResetAgentEffectsAndAugments();
            // UpdateTeamEffects is called again until it returns false. Effect and augment resets
            // wrap the loop on each side.
            while (current.UpdateTeamEffects(ownTypes, current.faction))
            {
            }
            current.ResetAgentEffectsAndAugments();

            // With a single challenger the opponent is the same object, whose effects would
            // otherwise tick twice.
            if (opponent != current)
            {
                opponent.ResetAgentEffectsAndAugments();
                while (opponent.UpdateTeamEffects(castTypes, current.faction))
                {
                }
                opponent.ResetAgentEffectsAndAugments();
            }

            // Expired effects are dropped from both sides only after all ticking is done.
            current.RemoveExpiredEffects();
            opponent.RemoveExpiredEffects();
        }

        /// <summary>
        /// Ends the team turn if the side has no agent with a turn or the opponent is beaten.
        /// Autoplay and taunted sides choose their agent through PrepareActions; otherwise the
        /// agent in currentAgentId acts. A negative id, a missing agent, no current action or no
        /// turn leave updateState unchanged, so the next Update tries again.
        /// </summary>
        private void PrepareActions(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;
            SimPlayerChallenger opponent = OpponentChallenger;

            if (!current.HasTurn() || !opponent.IsAlive())
            {
                updateState = UpdateStates.EndTurn;
                return;
            }

            int agentId;
            if (current.IsAutoplay() || current.HasTaunted())
            {
                agentId = current.PrepareActions(opponent);
            }
            else
            {
                agentId = current.currentAgentId;
            }

            SimPlayerAgent agent = agentId >= 0 ? simManager.GetAgentByID(agentId) : null;
            if (agent == null || agent.currentAction == null || !agent.HasTurn())
            {
                // A player picks the action with a command; until then the sim waits here.
                IsWaitingForActions = true;
                return;
            }

            // This side's pending effects are processed, with the opponent as the other party,
            // before the action is invoked.
            current.ProcessPendingEffects(opponent);
            updateState = UpdateStates.InvokeActions;
        }

        /// <summary>
        /// On success the step moves to UpdateActions. On failure the action is dropped and the
        /// step goes straight to EndAgentTurn, which still counts the agent's turn.
        /// </summary>
        private void InvokeActions(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;
            SimPlayerChallenger opponent = OpponentChallenger;

            if (current.InvokeActions(opponent))
            {
                updateState = UpdateStates.UpdateActions;
            }
            else
            {
                // The action could not be paid for or the agent cannot act: the agent loses its action.
                SimPlayerAgent agent = simManager.GetAgentByID(current.currentAgentId);
                agent.RemoveCurrentAction();
                updateState = UpdateStates.EndAgentTurn;
            }
        }

        /// <summary>
        /// Stays in this state across Update calls until current.UpdateActions reports that it is
        /// done.
        /// </summary>
        private void UpdateActions(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;
            if (current.UpdateActions())
            {
                updateState = UpdateStates.EndAgentTurn;
            }
        }

        private void EndAgentTurn(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;
            SimPlayerChallenger opponent = OpponentChallenger;

            // After this count, expired actions are removed and pending effects are processed on
            // both sides, current side first. Agent-turn-end effects then tick, deaths fire and
            // the AI agent advances before the event is sent.
            agentTurnCounter++;
            // The finished action resolves its effects as it expires; they are applied before deaths are checked.
            current.RemoveExpiredActions();
            current.ProcessPendingEffects(opponent);
            opponent.ProcessPendingEffects(current);
            current.UpdateEffectsOnAgentTurnEnd();
            current.TriggerDeadAgents();
            opponent.TriggerDeadAgents();
            current.NextAIAgent();

            log.roundCounter = roundCounter;
            // True when either side has no one alive, even if the match goes on to a next wave.
            log.waveEnded = !current.IsAlive() || !opponent.IsAlive();

            RefereeUpdateEventPayload payload = new RefereeUpdateEventPayload { id = playerTurn, log = log };
            BlackSimEvent completeEvent = new BlackSimEvent(BlackSimEvent.Type.AgentTurnComplete, simManager.GetAgentByID(current.currentAgentId), null, payload);
            // Event data is [playerTurn, current agent id], with the log in the payload.
            completeEvent.iData = new int[] { playerTurn, current.currentAgentId };
            simManager.AddSimEvent(completeEvent);

            // Only sets GameOver; the next Update calls EndGame.
            if (CheckForGameOver())
            {
                updateState = UpdateStates.GameOver;
                return;
            }

            if (current.HasTurn() && opponent.IsAlive())
            {
                // Manual sides reset their current agent and select the next one with a turn.
                // Autoplay sides choose again in PrepareActions.
                if (!current.IsAutoplay())
                {
                    current.ResetCurrentAgent();
                    SelectNextAgentWithTurn(current);
                }
                updateState = UpdateStates.PrepareActions;
            }
            else
            {
                updateState = UpdateStates.EndTurn;
            }
            // Interrupts the sim's events after every agent turn, as BeginWave and EndGame do.
            simState.InterruptEvents();
        }

        /// <summary>
        /// Picks the first agent in list order that is alive, visible and has a turn; if none
        /// qualifies, the current agent stays as ResetCurrentAgent left it.
        /// </summary>
        private void SelectNextAgentWithTurn(SimPlayerChallenger challenger)
        {
            for (int i = 0; i < challenger.playerAgents.Count; i++)
            {
                SimPlayerAgent agent = challenger.playerAgents[i];
                if (agent.isAlive && agent.isVisible && agent.HasTurn())
                {
                    challenger.SetCurrentAgent(agent);
                    return;
                }
            }
        }

        /// <summary>
        /// TurnEnded carries [playerTurn, faction, teamTurnCounter] and is sent before the counter
        /// grows. Then the turn passes: with first player 0, when 0 ends the turn goes to 1 and the
        /// round is unchanged; when 1 ends the turn returns to 0 and the round grows by one.
        /// </summary>
        private void EndTurn(BlackSimManager simManager)
        {
            SimPlayerChallenger current = CurrentChallenger;

            current.UpdateEffectsOnTurnEnd();
            current.RemoveExpiredActions();
            current.ResetOnTurnEnd();

            BlackSimEvent endEvent = new BlackSimEvent(BlackSimEvent.Type.TurnEnded, null, null, playerTurn);
            endEvent.iData = new int[] { playerTurn, (int)current.faction, teamTurnCounter };
            simManager.AddSimEvent(endEvent);

            teamTurnCounter++;
            agentTurnCounter = 0;
            playerTurn = OpponentOf(playerTurn);
            if (playerTurn == firstTurnPlayer)
            {
                roundCounter++;
            }

            updateState = CheckForGameOver() ? UpdateStates.GameOver : UpdateStates.StartTurn;
        }

        /// <summary>
        /// True when someone has quit. False before the wave starts or with fewer than two sides.
        /// Otherwise true once any side has nobody alive, except when the opponent is beaten, the
        /// local side lives and more waves remain.
        /// </summary>
        private bool CheckForGameOver()
        {
            if (quitPlayerId >= 0)
            {
                return true;
            }
            if (!waveStarted || playerChallengers.Length < 2)
            {
                return false;
            }
            bool anyDead = false;
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                if (!playerChallengers[i].IsAlive())
                {
                    anyDead = true;
                }
            }
            if (!anyDead)
            {
                return false;
            }
            // A side that still has waves to come is not beaten yet.
            BlackSimManager simManager = SimManager;
            SimPlayerChallenger opponent = simManager.GetOpponentPlayerChallenger();
            // With GetTotalWaves 3, a current wave of 1 gives 2 < 3 and the match goes on; a
            // current wave of 2 gives 3 < 3 and the match ends.
            if (!opponent.IsAlive() && playerChallengers[simManager.GetLocalPlayerChallenger().id].IsAlive() && simManager.GetCurrentWave() + 1 < simManager.GetTotalWaves())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs once. A quitter's opponent wins; otherwise the only side left alive wins. Both
        /// alive or both dead is a tie, with winnerId -1.
        /// </summary>
        private void EndGame(BlackSimManager simManager)
        {
            if (IsGameOver)
            {
                return;
            }
            IsGameOver = true;
            IsWaitingForActions = false;
            updateState = UpdateStates.GameOver;

            int winnerId = -1;
            if (quitPlayerId >= 0)
            {
                winnerId = OpponentOf(quitPlayerId);
            }
            else
            {
                bool alive0 = playerChallengers[0].IsAlive();
                bool alive1 = playerChallengers[1].IsAlive();
                if (alive0 && !alive1)
                {
                    winnerId = 0;
                }
                else if (alive1 && !alive0)
                {
                    winnerId = 1;
                }
            }

            if (winnerId < 0)
            {
                matchState = MatchState.Tie;
            }
            else
            {
                // The result is stored by faction, not by index; WinnerId maps it back.
                matchState = playerChallengers[winnerId].faction == FactionType.Team1 ? MatchState.Team1Win : MatchState.Team2Win;
            }

            // The score counts only the local side's visible agents; dead ones add their max HP
            // but no health. For example, max 300 and 150 living health give 100 * 150 / 300 = 50,
            // with integer division truncating.
            SimPlayerChallenger local = simManager.GetLocalPlayerChallenger();
            int survivors = local.GetAliveAgentsCount();
            int maxHealth = 0;
            int health = 0;
            for (int i = 0; i < local.playerAgents.Count; i++)
            {
                SimPlayerAgent agent = local.playerAgents[i];
                if (!agent.isVisible)
                {
                    continue;
                }
                maxHealth += agent.maxHP;
                health += agent.isAlive ? agent.CurrentHealthPoints : 0;
            }
            int healthPercent = maxHealth > 0 ? 100 * health / maxHealth : 0;

            BlackSimEvent endEvent = new BlackSimEvent(BlackSimEvent.Type.GameEnded, null, null, winnerId);
            // GameEnded data is [winnerId, matchState as int, survivors, health percent].
            endEvent.iData = new int[] { winnerId, (int)matchState, survivors, healthPercent };
            simManager.AddSimEvent(endEvent);
            simState.InterruptEvents();
        }

        /// <summary>
        /// -1 for a tie or a match in progress; otherwise the index of the first challenger of the
        /// winning faction.
        /// </summary>
        public int WinnerId
        {
            get
            {
                switch (matchState)
                {
                    case MatchState.Team1Win:
                        return FindChallenger(FactionType.Team1);
                    case MatchState.Team2Win:
                        return FindChallenger(FactionType.Team2);
                    default:
                        return -1;
                }
            }
        }

        private int FindChallenger(FactionType faction)
        {
            for (int i = 0; i < playerChallengers.Length; i++)
            {
                if (playerChallengers[i].faction == faction)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Passes the result on only when the acting agent's current action is a
        /// SimInteractionBehaviour; otherwise the call does nothing.
        /// </summary>
        public void InsertInteractionResult(BlackSimManager simManager, int result, bool isEnd)
        {
            SimPlayerChallenger current = CurrentChallenger;
            SimPlayerAgent agent = simManager.GetAgentByID(current.currentAgentId);
            SimInteractionBehaviour interaction = agent != null ? agent.currentAction as SimInteractionBehaviour : null;
            if (interaction != null)
            {
                interaction.InsertInteractionResult(simManager, result, isEnd);
            }
        }

        public void QuitGame(int playerId)
        {
            // A negative id stands for the local player's challenger.
            quitPlayerId = playerId >= 0 ? playerId : SimManager.GetLocalPlayerChallenger().id;
            // A player quits on a turn that waits for them too, when the sim does not run on: the game ends at once.
            EndGame(SimManager);
        }

        /// <summary>
        /// Undoes a game over for playerId: clears that player's quit, resets the result to
        /// InProgress and gives them a new turn from StartTurn. The counters, firstTurnPlayer and
        /// waveStarted keep their values.
        /// </summary>
        public void RevivePlayer(int playerId)
        {
            if (quitPlayerId == playerId)
            {
                quitPlayerId = -1;
            }
            IsGameOver = false;
            matchState = MatchState.InProgress;
            playerTurn = playerId;
            updateState = UpdateStates.StartTurn;
        }
    }
}
