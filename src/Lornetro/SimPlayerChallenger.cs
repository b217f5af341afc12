/*
 * Holds one side's team in the battle simulation: its agents, its primary agents (only one of them
 * visible at a time), its energy and special-point pools, and its turn bookkeeping. The simulation
 * manager drives it each turn. StartTurn hands turns to live visible agents and, under AI control,
 * draws an attack order. PrepareActions picks the acting agent, InvokeActions starts its action,
 * and UpdateActions is polled until that action finishes. Energy changes, special-point changes
 * and primary swaps are reported as events queued on the manager. Clone rebuilds the object
 * against a copied simulation state by looking agents up by id.
 */
using common.x.tinyjson;
using online.common;
using online.common.services.photon;
using GARLETOR;
using SimUtil;
using System;
using System.Collections.Generic;
using AgentType = Lornetro.SimAgentTypes;

namespace Lornetro
{
	public partial class SimPlayerChallenger
	{
		/// <summary>
		/// Copied by the cloning constructor; the public constructor leaves it at its default.
		/// </summary>
		public int id;

		/// <summary>
		/// The cloning constructor keeps this same manager but takes the state and referee from its
		/// arguments.
		/// </summary>
		[Exclude]
		public BlackSimManager simManager;

		[Exclude]
		public BlackSimState simState;

		[Exclude]
		public SimMatchReferee matchReferee;

		/// <summary>
		/// Every agent on this side, primary or not, in the order added. Most team-wide methods
		/// iterate it, and ResetCurrentAgent reads its first element, so it must hold at least one
		/// agent by the time StartTurn runs.
		/// </summary>
		[Exclude]
		public List<SimPlayerAgent> playerAgents;

		/// <summary>
		/// A clone gets its own dictionary built from these entries, so adding or removing keys on
		/// one side doesn't reach the other.
		/// </summary>
		public Dictionary<string, fpInt32> playerInteractionSkillLevel;

		public SimModifierHelper activeMods;

		/// <summary>
		/// Index into eddieAgents of the visible primary. GetEddieAgent reads it without a range
		/// check.
		/// </summary>
		public int currentEddieIndex;

		/// <summary>
		/// Index of the primary shown before the last swap; SwapPrimaryAnimation and
		/// GetPreviousStatePrimary read it.
		/// </summary>
		public int previousEddieIndex = 0;

		/// <summary>
		/// The agents whose isPrimaryAgent flag was set when they were added, in add order; swaps
		/// step through this list.
		/// </summary>
		public List<SimPlayerAgent> eddieAgents = new List<SimPlayerAgent>();

		/// <summary>
		/// Under AI control this indexes agentIdsAttackOrderList, while SetCurrentAgent stores a
		/// playerAgents position here.
		/// </summary>
		public int currentAgentIndex;

		/// <summary>
		/// Object id of the agent acting now; InvokeActions, UpdateActions and
		/// UpdateIndividualEffects resolve it through the manager.
		/// </summary>
		public int currentAgentId;

		/// <summary>
		/// Ids of visible agents in AI attack order, rebuilt by OrderAgentsForAttack.
		/// </summary>
		public List<int> agentIdsAttackOrderList = new List<int>();

		public int energyIncrement;

		/// <summary>
		/// Starts at GlobalVars.SpecialIncValue; the public constructor keeps that default.
		/// </summary>
		public int specialIncrement = GlobalVars.SpecialIncValue;

		/// <summary>
		/// Set together with every agent's own flag by SetImmortality.
		/// </summary>
		public bool isImmortal;

		/// <summary>
		/// Makes UpdateEffectsOnTurnEnd fire turn-end triggers once per turn; StartTurn clears it.
		/// </summary>
		private bool _endOfTurnEffectsTriggered;

        /// <summary>
        /// Builds a fresh side with empty agent lists, special points at
        /// GlobalVars.SpecialStartValue and the present time period. Energy is stored as given,
        /// without clamping to energyMax.
        /// </summary>
        public SimPlayerChallenger(BlackSimManager simManager, BlackSimState simState, SimMatchReferee matchReferee, int energyPoints, int energyInc, int energyMax)
		{
			this.simManager = simManager;
			this.simState = simState;
			this.matchReferee = matchReferee;
			this.specialPoints = GlobalVars.SpecialStartValue;
			this.energyPoints = energyPoints;
			this.maxEnergyPoints = energyMax;
			this.energyIncrement = energyInc;
			this.playerAgents = new List<SimPlayerAgent>();
			this.eddieAgents = new List<SimPlayerAgent>();
			this.playerInteractionSkillLevel = new Dictionary<string, fpInt32>();
			this.CurrentTimePeriod = SimTimePeriods.Present;
		}

		/// <summary>
		/// Called by Clone. Agent references are not carried over: each source agent's object id is
		/// looked up in the new simState, so the lists point at that state's objects and keep their
		/// order. The as-cast yields null for an id that maps to a non-agent object.
		/// </summary>
		private SimPlayerChallenger(BlackSimState simState, SimMatchReferee matchReferee, SimPlayerChallenger source)
		{
			this.id = source.id;
			this.simManager = source.simManager;
			this.simState = simState;
			this.matchReferee = matchReferee;
			this.playerAgents = new List<SimPlayerAgent>(source.playerAgents.Count);
			for (int i = 0; i < source.playerAgents.Count; i++)
			{
				SimPlayerAgent simObject = (simState.GetObjectById(source.playerAgents[i].GetObjectId()) as SimPlayerAgent);
				this.playerAgents.Add(simObject);
			}
			this.eddieAgents = new List<SimPlayerAgent>(source.eddieAgents.Count);
			for (int j = 0; j < source.eddieAgents.Count; j++)
			{
				SimPlayerAgent eddieAgent = (simState.GetObjectById(source.eddieAgents[j].GetObjectId()) as SimPlayerAgent);
				this.eddieAgents.Add(eddieAgent);
			}
			// A new dictionary filled from the source's entries.
			this.playerInteractionSkillLevel = new Dictionary<string, fpInt32>((IDictionary<string, fpInt32>)source.playerInteractionSkillLevel);
			this.faction = source.faction;
			this.controlType = source.controlType;
			this.energyIncrement = source.energyIncrement;
			this.energyPoints = source.energyPoints;
			this.maxEnergyPoints = source.maxEnergyPoints;
			this.specialIncrement = source.specialIncrement;
			this.specialPoints = source.specialPoints;
			this.currentAgentIndex = source.currentAgentIndex;
			this.currentAgentId = source.currentAgentId;
			this.currentEddieIndex = source.currentEddieIndex;
			this.CurrentTimePeriod = source.CurrentTimePeriod;
			this.previousEddieIndex = source.previousEddieIndex;
			// A fresh list with the same ids in the same order.
			this.agentIdsAttackOrderList = new List<int>((IEnumerable<int>)source.agentIdsAttackOrderList);
			this.isImmortal = source.isImmortal;
			this.activeMods = source.activeMods;
			this.modTarget = source.modTarget;
			// The turn-end guard is carried over, so a clone made after turn-end effects fired
			// won't fire them again.
			this._endOfTurnEffectsTriggered = source._endOfTurnEffectsTriggered;
		}

		public int energyPoints
		{
			get;
			private set;
		}

		public int maxEnergyPoints
		{
			get;
			private set;
		}

		public int specialPoints
		{
			get;
			private set;
		}

		public int specialPercent
		{
			get
			{
				// Integer percent of the maximum, truncated. Multiplying first keeps precision;
				// e.g. 37 points with a maximum of 50 gives 3700 / 50 = 74.
				return 100 * this.specialPoints / GlobalVars.SpecialMaxValue;
			}
		}

		/// <summary>
		/// Set by SwapEddie and cleared by StartTurn; SwapToNextPrimary and SwapToPreviousPrimary
		/// leave it alone.
		/// </summary>
		public bool HasSwapped
		{
			get;
			private set;
		}

		public SimPlayerChallenger Clone(BlackSimState simState, SimMatchReferee matchReferee)
		{
			return new SimPlayerChallenger(simState, matchReferee, this);
		}

		/// <summary>
		/// Clears both trigger-set locks on every agent, dead or alive.
		/// </summary>
		public void ClearTriggerLocks()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simPlayerAgent = this.playerAgents[i];
				simPlayerAgent.healthLockedByTrigger = false;
				simPlayerAgent.extraTurnLockedByTrigger = false;
			}
		}

		/// <summary>
		/// Passes resetDead through unchanged to each agent's ResetAgent, always with true as the
		/// third argument.
		/// </summary>
		public void ResetAgents(bool resetDead = false)
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent sa = this.playerAgents[i];
				sa.ResetAgent(simManager, resetDead, true);
			}
		}

		/// <summary>
		/// Runs at the end of this side's turn: for each agent, it resets augment usage, then
		/// single-target effect usage, then the agent's own team-turn state.
		/// </summary>
		public void ResetOnTurnEnd()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simPlayerAgent = this.playerAgents[i];
				simPlayerAgent.ResetAugmentUsage();
				simPlayerAgent.ResetSingleTargetEffectUsage();
				simPlayerAgent.ResetOnTeamTurnEnd();
			}
		}

		public void RecoverHealth()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simPlayerAgent = this.playerAgents[i];
				simPlayerAgent.RecoverHealth();
			}
		}

		/// <summary>
		/// Strips each agent's actions and effects before removing it from the manager, then
		/// empties both lists, since eddieAgents holds the same agents. The index fields are left
		/// unchanged.
		/// </summary>
		public void ClearAgents()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simObject = this.playerAgents[i];
				simObject.ClearAllActionsAndEffects(this.simManager);
				this.simManager.RemoveObject((SimObject)simObject);
			}
			this.playerAgents.Clear();
			this.eddieAgents.Clear();
		}

		/// <summary>
		/// Every agent starts visible, but only the first primary added stays visible; later
		/// primaries are hidden and wait in eddieAgents for a swap. E.g. adding primaries A, B and
		/// C leaves A shown and B and C hidden.
		/// </summary>
		public void AddPlayerAgent(SimPlayerAgent pa)
		{
			pa.isVisible = true;
			this.playerAgents.Add(pa);
			if (pa.isPrimaryAgent)
			{
				if (this.eddieAgents.Count > 0)
				{
					pa.isVisible = false;
				}
				this.eddieAgents.Add(pa);
			}
		}

		/// <summary>
		/// Counts live agents, including hidden primaries, since visibility isn't checked.
		/// </summary>
		public int GetAliveAgentsCount()
		{
			List<SimPlayerAgent> list = this.playerAgents.FindAll((SimPlayerAgent x) => x.isAlive);
			return list.Count;
		}

		/// <summary>
		/// Decides whether this side can still fight, looking only at visible agents. With APVP
		/// enabled, any live visible agent keeps the side alive. Otherwise, while a primary is on
		/// the field the side lives only if a visible primary lives; with no visible primary, any
		/// live non-primary agent suffices. E.g. one dead visible primary plus two live helpers
		/// returns false outside APVP.
		/// </summary>
		public bool IsAlive()
		{
			int liveNonPrimaryAgents = 0;
			int visiblePrimaryAgents = 0;
			int livePrimaryAgents = 0;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].isVisible)
				{
					if (this.playerAgents[i].isPrimaryAgent)
					{
						visiblePrimaryAgents++;
						if (this.playerAgents[i].isAlive)
						{
							livePrimaryAgents++;
						}
					}
					else if (this.playerAgents[i].isAlive)
					{
						liveNonPrimaryAgents++;
					}
				}
			}
			if (this.simManager.IsAPVPEnabled && (liveNonPrimaryAgents > 0 || livePrimaryAgents > 0))
			{
				return true;
			}
			if (visiblePrimaryAgents == 0 && liveNonPrimaryAgents > 0)
			{
				return true;
			}
			if (visiblePrimaryAgents > 0 && livePrimaryAgents > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True as soon as any one agent still has a turn.
		/// </summary>
		public bool HasTurn()
		{
			bool result = false;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].HasTurn())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Forwards to every agent, so the whole side gives up the rest of its turn.
		/// </summary>
		public void LoseTurn()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].LoseTurn();
			}
		}

		/// <summary>
		/// Returns the visible primary, or null when the side has no primaries.
		/// </summary>
		public SimPlayerAgent GetEddieAgent()
		{
			if (this.eddieAgents.Count > 0)
			{
				return this.eddieAgents[this.currentEddieIndex];
			}
			return null;
		}

		/// <summary>
		/// Advances to the next primary in eddieAgents. The outgoing agent is hidden, loses its
		/// turn and is flagged to refresh its health; the incoming agent is shown and, when
		/// addPassive is set, given its passive. At the last index, or with no primaries, it only
		/// logs an error and leaves the indexes alone. No event is queued here;
		/// SwapPrimaryAnimation does that.
		/// </summary>
		public void SwapToNextPrimary(bool addPassive = true)
		{
			if (this.eddieAgents.Count > 0)
			{
				if (this.currentEddieIndex + 1 < this.eddieAgents.Count)
				{
					// The post-increment stores the old index as previous, then advances; e.g.
					// index 0 becomes 1 with previous 0.
					this.previousEddieIndex = this.currentEddieIndex++;
					this.eddieAgents[this.previousEddieIndex].forceUpdateHealth = true;
					this.eddieAgents[this.previousEddieIndex].isVisible = false;
					this.eddieAgents[this.previousEddieIndex].hasTurn = false;
					this.eddieAgents[this.currentEddieIndex].isVisible = true;
					if (addPassive)
					{
						this.eddieAgents[this.currentEddieIndex].AddPassive(this.simManager, 0);
					}
				}
				else
				{
					GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 6255));
				}
			}
			else
			{
				GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7206));
			}
		}

		/// <summary>
		/// Mirrors SwapToNextPrimary but steps backwards; at index 0 it only logs an error.
		/// </summary>
		public void SwapToPreviousPrimary(bool addPassive = true)
		{
			if (this.eddieAgents.Count > 0)
			{
				if (this.currentEddieIndex - 1 >= 0)
				{
					// The post-decrement stores the old index as previous; e.g. index 2 becomes 1
					// with previous 2.
					this.previousEddieIndex = this.currentEddieIndex--;
					this.eddieAgents[this.previousEddieIndex].forceUpdateHealth = true;
					this.eddieAgents[this.previousEddieIndex].isVisible = false;
					this.eddieAgents[this.previousEddieIndex].hasTurn = false;
					this.eddieAgents[this.currentEddieIndex].isVisible = true;
					if (addPassive)
					{
						this.eddieAgents[this.currentEddieIndex].AddPassive(this.simManager, 0);
					}
				}
				else
				{
					GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 5977));
				}
			}
			else
			{
				GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 8858));
			}
		}

		/// <summary>
		/// Queues a swap event from the previous primary to the current one using the stored
		/// indexes. It belongs after SwapToNextPrimary or SwapToPreviousPrimary, and both indexes
		/// must be valid.
		/// </summary>
		public void SwapPrimaryAnimation()
		{
			BlackSimEvent evt = new BlackSimEvent(BlackSimEvent.Type.SwapAgent, (SimObject)this.eddieAgents[this.previousEddieIndex], (SimObject)this.eddieAgents[this.currentEddieIndex], null);
			this.simManager.AddSimEvent(evt);
		}

		/// <summary>
		/// Unlike GetEddieAgent, this checks bounds and returns null for an index outside
		/// eddieAgents.
		/// </summary>
		public SimPlayerAgent GetPreviousStatePrimary()
		{
			if (this.previousEddieIndex < 0 || this.previousEddieIndex >= this.eddieAgents.Count)
			{
				return null;
			}
			return this.eddieAgents[this.previousEddieIndex];
		}

		/// <summary>
		/// Switches the visible primary to the agent with newEddieId and ignores agents of another
		/// faction. When the outgoing agent is of type Primary, its remaining turn passes to the
		/// incoming one. The indexes change only if the id is found in eddieAgents; visibility
		/// changes either way. Sets HasSwapped and queues the swap event itself.
		/// </summary>
		public void SwapEddie(int newEddieId)
		{
			SimPlayerAgent eddieAgent = this.GetEddieAgent();
			SimPlayerAgent agentByID = this.simManager.GetAgentByID(newEddieId);
			if (agentByID.faction != this.faction)
			{
				return;
			}
			if (eddieAgent.agentType == AgentType.Primary)
			{
				agentByID.hasTurn = eddieAgent.HasTurn();
			}
			agentByID.isVisible = true;
			eddieAgent.isVisible = false;
			eddieAgent.hasTurn = false;
			for (int i = 0; i < this.eddieAgents.Count; i++)
			{
				if (agentByID.GetObjectId() == this.eddieAgents[i].GetObjectId())
				{
					this.previousEddieIndex = this.currentEddieIndex;
					this.currentEddieIndex = i;
					break;
				}
			}
			this.HasSwapped = true;
			BlackSimEvent evt = new BlackSimEvent(BlackSimEvent.Type.SwapAgent, (SimObject)eddieAgent, (SimObject)agentByID, null);
			this.simManager.AddSimEvent(evt);
		}

		/// <summary>
		/// Brings back every agent, whatever its state, restoring its turn and clearing its actions
		/// and effects, and queues one revive event per agent. Passives are then added again
		/// through AddPassiveEffects, using the challenger the manager looks up for this side's
		/// faction.
		/// </summary>
		public void ReviveAgents()
		{
			foreach (SimPlayerAgent simPlayerAgent in this.playerAgents)
			{
				simPlayerAgent.Revive(this.simManager);
				simPlayerAgent.HasUsedReviveThisTurn = false;
				simPlayerAgent.hasTurn = true;
				simPlayerAgent.hasActedThisTurn = false;
				simPlayerAgent.ClearAllActionsAndEffects(this.simManager);
				BlackSimEvent evt = new BlackSimEvent(BlackSimEvent.Type.AgentRevived, simPlayerAgent, simPlayerAgent, 2)
				{
					iData = new int[]
					{
					-1,
					0,
					2
					}
				};
				this.simManager.AddSimEvent(evt);
			}
			SimPlayerChallenger playerChallengerByFaction = this.simManager.GetPlayerChallengerByFaction(this.faction, true);
			this.AddPassiveEffects(playerChallengerByFaction);
		}

		/// <summary>
		/// Drops each agent's currently chosen action.
		/// </summary>
		public void RemoveChosenActions()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].RemoveCurrentAction();
			}
		}

		public void RemoveExpiredActions()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				// Each agent decides which of its actions have expired; this only passes the
				// manager along.
				this.playerAgents[i].RemoveExpiredActions(this.simManager);
			}
		}

		public void RemoveExpiredEffects()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].RemoveExpiredEffects(this.simManager);
			}
		}

		/// <summary>
		/// Does nothing for a null passive or a dead owner. A passive flagged applyAllTeammates is
		/// cloned onto every live teammate, owner included, with each clone's self and source ids
		/// set to its holder; the set makes this happen at most once per passive id. Other passives
		/// go onto the owner as given. ProvokeInitialEffects runs after AddPassive in both
		/// branches.
		/// </summary>
		private void AddPassiveEffect(SimPlayerAgent playerAgent, SimPassiveBehaviour passiveBehaviour, HashSet<int> addedApplyAllTeammatesPassiveId, int passiveLevelAllowed)
		{
			if (passiveBehaviour != null && playerAgent.isAlive)
			{
				if (passiveBehaviour.applyAllTeammates)
				{
					if (!addedApplyAllTeammatesPassiveId.Contains(passiveBehaviour.id))
					{
						addedApplyAllTeammatesPassiveId.Add(passiveBehaviour.id);
						for (int i = 0; i < this.playerAgents.Count; i++)
						{
							if (this.playerAgents[i].isAlive)
							{
								SimPassiveBehaviour simPassiveBehaviour = passiveBehaviour.Clone() as SimPassiveBehaviour;
								simPassiveBehaviour.instance.selfId = this.playerAgents[i].GetObjectId();
								simPassiveBehaviour.instance.sourceId = this.playerAgents[i].GetObjectId();
								this.playerAgents[i].AddPassive(this.simManager, simPassiveBehaviour, passiveLevelAllowed);
								simPassiveBehaviour.ProvokeInitialEffects(this.simManager);
							}
						}
					}
				}
				else
				{
					passiveBehaviour.instance.selfId = playerAgent.GetObjectId();
					passiveBehaviour.instance.sourceId = playerAgent.GetObjectId();
					playerAgent.AddPassive(this.simManager, passiveBehaviour, passiveLevelAllowed);
					passiveBehaviour.ProvokeInitialEffects(this.simManager);
				}
			}
		}

		public void AddPassiveEffects(SimPlayerChallenger enemyChallenger)
		{
			// The allowed level is 1 when any live enemy agent carries an ally passive-aggression
			// passive, otherwise 0.
			int passiveLevelAllowed = enemyChallenger.CheckPssAggression() ? 1 : 0;
			// Lives for one AddPassiveEffects call only; a later call starts empty, so team-wide
			// passives can be applied again then.
			HashSet<int> hashSet = new HashSet<int>();
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simPlayerAgent = this.playerAgents[i];
				// Talisman set bonuses are handled first: each entry maps a set id to the number
				// of that set's pieces the agent holds.
				IDictionary<int, int> talismanPassiveCountsBySetId = simPlayerAgent.GetTalismanPassiveCountsBySetId();
				using (IEnumerator<KeyValuePair<int, int>> enumerator = talismanPassiveCountsBySetId.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<int, int> key = enumerator.Current;
						SimTalismanSetEffectDefinition simTalismanSetEffectDefinition = (SimTalismanSetEffectDefinition)this.simManager.dataManager.GetTunableObjectOfType(SimDataTypes.TalismanSetEffects, key.Key, 1);
						// Integer division gives complete sets; e.g. 5 pieces of a 2-piece set
						// give 2, and 1 piece gives 0 and is skipped. A setNumber of 0 throws
						// DivideByZeroException.
						int fullSets = key.Value / simTalismanSetEffectDefinition.setNumber;
						if (fullSets != 0)
						{
							SimTalismanPassive simTalismanPassive = simTalismanSetEffectDefinition.EffectTunableObject as SimTalismanPassive;
							if (simTalismanPassive != null)
							{
								// The talisman passive is skipped if the agent already has an
								// active effect with the same id in one of three categories, so
								// repeated calls don't stack it.
								bool effectAlreadyActive = false;
								using (IEnumerator<SimEffectBehaviour> activeEffectEnumerator = simPlayerAgent.behaviourComponent.GetActiveEffectsEnumerable().GetEnumerator())
								{
									while (activeEffectEnumerator.MoveNext())
									{
										SimEffectBehaviour simEffectBehaviour = activeEffectEnumerator.Current;
										if (simEffectBehaviour != null && simTalismanPassive.id == simEffectBehaviour.id && (simEffectBehaviour.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 9353) || simEffectBehaviour.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 6337) || simEffectBehaviour.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 6795)))
										{
											effectAlreadyActive = true;
											break;
										}
									}
								}
								if (!effectAlreadyActive)
								{
									// Built by the manager from the passive's id; the definition's
									// own object is never attached to the agent.
									SimTalismanPassive newTalismanPassive = this.simManager.CreateEffectBehaviour(simTalismanPassive.id) as SimTalismanPassive;
									if (newTalismanPassive != null)
									{
										this.AddPassiveEffect(simPlayerAgent, newTalismanPassive, hashSet, passiveLevelAllowed);
										// Receives the full-set count after AddPassiveEffect has
										// attached the passive, which happens only for a live
										// agent.
										newTalismanPassive.ApplyEffects(this.simManager, simPlayerAgent, fullSets);
									}
								}
							}
						}
					}
				}
				// The agent's own character passive is added after its talismans.
				SimPassiveBehaviour passiveBehaviour = simPlayerAgent.GetPassiveBehaviour(this.simManager);
				this.AddPassiveEffect(simPlayerAgent, passiveBehaviour, hashSet, passiveLevelAllowed);
			}
		}

		/// <summary>
		/// Removes the affected agent's character passive when it has one (an id above 0). With
		/// isBossImmune set, agents with boss immunity are spared. Effects that passive spawned
		/// from this agent are stripped from every teammate only if at least one base instance was
		/// removed and removeSpawnedEffects is set.
		/// </summary>
		public void RemovePassiveFromAgent(SimPlayerAgent affectedAgent, int removalSourcePriority, bool isBossImmune, bool removeSpawnedEffects)
		{
			int passiveEffectId = affectedAgent.primaryCharacterDefinition.passiveEffect;
			if (passiveEffectId > 0)
			{
				if (!isBossImmune || !affectedAgent.hasBossImmunity)
				{
					int removedCount = this.RemovePassiveBase(this.simManager, affectedAgent, passiveEffectId, removalSourcePriority);
					if (removedCount > 0 && removeSpawnedEffects)
					{
						for (int i = 0; i < this.playerAgents.Count; i++)
						{
							this.RemovePassiveSpawns(this.simManager, this.playerAgents[i], passiveEffectId, affectedAgent.GetObjectId());
						}
					}
				}
			}
		}

		public int RemovePassiveSpawns(BlackSimManager blackSimManager, SimPlayerAgent checkAgent, int parentPassiveEffectId, int sourceAgentId)
		{
			// Matches effects marked as passive spawns whose root behaviour is the given passive
			// and whose source is the given agent; the method returns the count RemoveEffect
			// reports.
			Func<SimEffectBehaviour, bool> query = (SimEffectBehaviour seb) => seb.IsPassiveSpawn() && seb.parameters.rootBehaviourId == parentPassiveEffectId && seb.instance.sourceId == sourceAgentId;
			return checkAgent.RemoveEffect(blackSimManager, query, true, true);
		}

		public int RemovePassiveBase(BlackSimManager simManager, SimPlayerAgent checkAgent, int passiveEffectId, int removalSourcePriority)
		{
			// Matches the passive by id in one of three categories, and only when its priority is
			// strictly below removalSourcePriority; e.g. an effect of priority 3 is removed by a
			// source of 4 but not by a source of 3.
			Func<SimEffectBehaviour, bool> query = (SimEffectBehaviour seb) => seb.id == passiveEffectId && (seb.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 5980) || seb.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 5401) || seb.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("", 8687)) && seb.effectPriority < removalSourcePriority;
			return checkAgent.RemoveEffect(simManager, query, true, true);
		}

		/// <summary>
		/// Boss-immune agents are skipped in this loop, so false is passed for isBossImmune.
		/// </summary>
		public void RemoveTeamPassiveEffects(int removalSourcePriority)
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (!this.playerAgents[i].hasBossImmunity)
				{
					this.RemovePassiveFromAgent(this.playerAgents[i], removalSourcePriority, false, true);
				}
			}
		}

		/// <summary>
		/// Only live agents are changed; dead agents keep their augment state.
		/// </summary>
		public void SilenceAugments(bool isDisabled)
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].isAlive)
				{
					this.playerAgents[i].SilenceAugments(isDisabled);
				}
			}
		}

		/// <summary>
		/// True when any live agent's character passive is an ally passive-aggression behaviour;
		/// AddPassiveEffects calls this on the opposing side.
		/// </summary>
		public bool CheckPssAggression()
		{
			bool result = false;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].isAlive)
				{
					SimTunableObject passiveEffectObject = this.playerAgents[i].primaryCharacterDefinition.PassiveEffectObject;
					if (passiveEffectObject != null)
					{
						if (passiveEffectObject is SimAllyPassiveAggressionBehaviour)
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		public bool HasNewEffects()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].HasNewEffects())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each agent processes its pending effects against the enemy its target manager selects
		/// from the opponent; the method always returns true.
		/// </summary>
		public bool ProcessPendingEffects(SimPlayerChallenger opponentChallenger)
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimTargetManager targetManager = this.playerAgents[i].targetManager;
				SimPlayerAgent selectedEnemy = targetManager.GetSelectedEnemy(this.simManager, opponentChallenger, true);
				this.playerAgents[i].ProcessPendingEffects(this.simManager, selectedEnemy);
			}
			return true;
		}

		public void ReduceEddieCooldown()
		{
			// Covers all primaries, hidden ones included.
			for (int i = 0; i < this.eddieAgents.Count; i++)
			{
				this.eddieAgents[i].ReduceCooldown();
			}
		}

		public void AddEddieCooldown()
		{
			// Only the visible primary's cooldown grows.
			if (this.HasEddie() && this.eddieAgents[this.currentEddieIndex] != null)
			{
				this.eddieAgents[this.currentEddieIndex].IncrementCooldown();
			}
		}

		/// <summary>
		/// Opens this side's turn. It clears the turn-end guard and the swap flag and runs each
		/// agent's turn-start hook. Only agents that are not dead and are visible get a turn, so
		/// hidden primaries sit out. The current agent resets to the first in playerAgents, and
		/// under AI control a new attack order is drawn.
		/// </summary>
		public void StartTurn()
		{
			this._endOfTurnEffectsTriggered = false;
			int agentsGivenTurn = 0;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				SimPlayerAgent simPlayerAgent = this.playerAgents[i];
				simPlayerAgent.OnChallengerTurnStart();
				simPlayerAgent.hasActedThisTurn = false;
				if (!simPlayerAgent.isDead && simPlayerAgent.isVisible)
				{
					simPlayerAgent.hasTurn = true;
					agentsGivenTurn++;
				}
				else
				{
					simPlayerAgent.hasTurn = false;
				}
			}
			this.HasSwapped = false;
			this.ResetCurrentAgent();
			if (this.IsAutoplay())
			{
				this.OrderAgentsForAttack();
			}
		}

		/// <summary>
		/// Adds value, which may be negative, and reports value as the change, passing -1 for both
		/// ids.
		/// </summary>
		public void AddEnergy(int value)
		{
			int newEnergy = this.energyPoints + value;
			this.SetEnergy(-1, -1, value, newEnergy);
		}

		public void AddEnergy(int sourceId, int targetId, int value)
		{
			int newEnergy = this.energyPoints + value;
			this.SetEnergy(sourceId, targetId, value, newEnergy);
		}

		public void SetEnergy(int value)
		{
			int dValue = this.energyPoints - value;
			this.SetEnergy(-1, -1, dValue, value);
		}

		/// <summary>
		/// Clamps to 0..maxEnergyPoints before storing, but the event carries the caller's dValue
		/// as the change; e.g. energy 8 with a maximum of 10, plus 5, stores 10 and reports 5.
		/// Event data: faction, change, new total, source id, target id.
		/// </summary>
		public void SetEnergy(int sourceId, int targetId, int dValue, int amount)
		{
			int value = amount;
			this.energyPoints = SimUtils.Clamp<int>(value, 0, this.maxEnergyPoints);
			BlackSimEvent blackSimEvent = new BlackSimEvent(BlackSimEvent.Type.EnergyChanged, null, null, 0);
			blackSimEvent.iData = new int[]
			{
				(int) this.faction,
				dValue,
				this.energyPoints,
				sourceId,
				targetId
			};
			this.simManager.AddSimEvent(blackSimEvent);
		}

		/// <summary>
		/// Only a Primary-type agent changes the side's time period; calls for other agents do
		/// nothing.
		/// </summary>
		public void SetTimePeriod(SimPlayerAgent agent, SimTimePeriods timePeriod)
		{
			if (agent.agentType == AgentType.Primary)
			{
				this.CurrentTimePeriod = timePeriod;
			}
		}

		public bool IsSpecialFull()
		{
			return this.specialPoints >= GlobalVars.SpecialMaxValue;
		}

		public void AddSpecialPoints(int value)
		{
			// In APVP the gain is scaled by APVPVars.apvpSpecialRate percent using integer
			// division; e.g. 25 at a rate of 50 becomes 12.
			if (this.simManager.IsAPVPEnabled)
			{
				value = value * APVPVars.apvpSpecialRate / 100;
			}
			int newSpecialPoints = this.specialPoints + value;
			this.SetSpecialPoints(-1, -1, value, newSpecialPoints, false);
		}

		public void AddSpecialPoints(int sourceId, int targetId, int value, bool drainBlocked)
		{
			if (this.simManager.IsAPVPEnabled)
			{
				value = value * APVPVars.apvpSpecialRate / 100;
			}
			int newSpecialPoints = this.specialPoints + value;
			this.SetSpecialPoints(sourceId, targetId, value, newSpecialPoints, drainBlocked);
		}

		public void SetSpecialPoints(int value)
		{
			int dValue = this.specialPoints - value;
			this.SetSpecialPoints(-1, -1, dValue, value, false);
		}

		/// <summary>
		/// Clamps to 0..GlobalVars.SpecialMaxValue. The event carries the same five entries as the
		/// energy event plus a sixth that is 1 when the drain was blocked.
		/// </summary>
		public void SetSpecialPoints(int sourceId, int targetId, int dValue, int amount, bool drainBlocked)
		{
			int value = amount;
			this.specialPoints = SimUtils.Clamp<int>(value, 0, GlobalVars.SpecialMaxValue);
			BlackSimEvent blackSimEvent = new BlackSimEvent(BlackSimEvent.Type.SpecialChanged, null, null, 0);
			blackSimEvent.iData = new int[]
			{
				(int) this.faction,
				dValue,
				this.specialPoints,
				sourceId,
				targetId,
				drainBlocked ? 1 : 0
			};
			this.simManager.AddSimEvent(blackSimEvent);
		}

		/// <summary>
		/// The current energy is not re-clamped here; the new cap takes effect at the next
		/// SetEnergy.
		/// </summary>
		public void SetMaxEnergyPoints(int maxEnergyPoints)
		{
			this.maxEnergyPoints = maxEnergyPoints;
		}

		/// <summary>
		/// Agents are updated in order until one returns true; after that the || short-circuits and
		/// later agents are not updated in this call.
		/// </summary>
		public bool UpdateTeamEffects(string[] updateType, FactionType updateFaction)
		{
			bool anyEffectsUpdated = false;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				anyEffectsUpdated = (anyEffectsUpdated || this.playerAgents[i].UpdateEffects(this.simManager, updateType, updateFaction));
			}
			return anyEffectsUpdated;
		}

		/// <summary>
		/// Fires the agents' turn-end triggers once; further calls do nothing until StartTurn
		/// clears the guard.
		/// </summary>
		public void UpdateEffectsOnTurnEnd()
		{
			if (!this._endOfTurnEffectsTriggered)
			{
				for (int i = 0; i < this.playerAgents.Count; i++)
				{
					this.playerAgents[i].TriggerEffectsOnTurnEnd(this.simManager);
				}
				this._endOfTurnEffectsTriggered = true;
			}
		}

		/// <summary>
		/// No guard: every call fires each agent's per-agent turn-end triggers.
		/// </summary>
		public void UpdateEffectsOnAgentTurnEnd()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].TriggerEffectsOnAgentTurnEnd(this.simManager);
			}
		}

		/// <summary>
		/// When the current agent is of type Primary, effects update across all primaries, visible
		/// or not; otherwise only the current agent is updated. Uses the same short-circuit as
		/// UpdateTeamEffects.
		/// </summary>
		public bool UpdateIndividualEffects(string[] updateType, FactionType updateFaction)
		{
			bool anyEffectsUpdated = false;
			SimPlayerAgent agentByID = this.simManager.GetAgentByID(this.currentAgentId);
			if (agentByID.agentType == AgentType.Primary)
			{
				for (int i = 0; i < this.eddieAgents.Count; i++)
				{
					anyEffectsUpdated = (anyEffectsUpdated || this.eddieAgents[i].UpdateEffects(this.simManager, updateType, updateFaction));
				}
			}
			else
			{
				anyEffectsUpdated = (anyEffectsUpdated || agentByID.UpdateEffects(this.simManager, updateType, updateFaction));
			}
			return anyEffectsUpdated;
		}

        /// <summary>
        /// Reports to the manager each agent that is dead, not yet death-triggered and not feigning
        /// death.
        /// </summary>
        public void TriggerDeadAgents()
        {
            for (int i = 0; i < this.playerAgents.Count; i++)
            {
                SimPlayerAgent simPlayerAgent = this.playerAgents[i];
                if (simPlayerAgent.isDead && !simPlayerAgent.isDeathTriggered && !simPlayerAgent.isFeigningDeath)
                {
                    this.simManager.ObjectDied(simPlayerAgent);
                }
            }
        }

        /// <summary>
        /// Resets each agent's effect enumerator and augment usage.
        /// </summary>
        public void ResetAgentEffectsAndAugments()
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].ResetEffectEnumerator();
				this.playerAgents[i].ResetAugmentUsage();
			}
        }

        /// <summary>
        /// Starting at currentAgentIndex, walks the attack order with wraparound until it finds a
        /// live agent that still has a turn, and leaves the index on that agent.
        /// </summary>
        private SimPlayerAgent GetActiveAIAgent()
		{
			SimPlayerAgent agentByID = this.simManager.GetAgentByID(this.agentIdsAttackOrderList[this.currentAgentIndex]);
			while (!agentByID.HasTurn() || !agentByID.isAlive)
			{
				this.currentAgentIndex++;
				if (this.currentAgentIndex >= this.agentIdsAttackOrderList.Count)
				{
					this.currentAgentIndex = 0;
				}
				agentByID = this.simManager.GetAgentByID(this.agentIdsAttackOrderList[this.currentAgentIndex]);
			}
			return agentByID;
		}

		/// <summary>
		/// Chooses who acts next and returns that agent's id, or -1. A taunted agent comes first
		/// whatever the control type. Sides not under AI control return the current agent already
		/// chosen. Under AI, the next agent in attack order is taken and its behaviour tree ticked
		/// to choose an action.
		/// </summary>
		public int PrepareActions(SimPlayerChallenger opponent)
		{
			SimPlayerAgent tauntedAgent = this.GetTauntedAgent(this.simManager);
			if (tauntedAgent != null)
			{
				// The taunted agent is forced onto its present-period primary action.
				tauntedAgent.AssignAction(this.simManager, tauntedAgent.GetPrimaryActionId(tauntedAgent.primaryCharacterDefinition, SimTimePeriods.Present));
				// The debuff value is used as the object id of the agent to target.
				int conditionValueDebuff = tauntedAgent.GetConditionValueDebuff(AuthenticatePhotonClientResponse.StopAllConnections("", 7816));
				SimPlayerAgent agentByID = this.simManager.GetAgentByID(conditionValueDebuff);
				// A hidden primary can't be hit, so the target is redirected to the visible
				// primary.
				if (agentByID.isPrimaryAgent && !agentByID.isVisible)
				{
					agentByID = this.GetEddieAgent();
				}
				tauntedAgent.targetManager.SetEnemyTarget(agentByID);
				this.currentAgentId = tauntedAgent.GetObjectId();
				return this.currentAgentId;
			}
			if (!this.IsAutoplay())
			{
				return this.currentAgentId;
			}
			SimPlayerAgent activeAIAgent = this.GetActiveAIAgent();
			if (activeAIAgent.isAlive && activeAIAgent.HasTurn())
			{
				this.currentAgentId = activeAIAgent.GetObjectId();
				activeAIAgent.btreeOperator.Tick();
				return this.currentAgentId;
			}
			return -1;
		}

		/// <summary>
		/// Starts the current agent's action against the enemy its target manager picks from the
		/// opponent, and returns what the agent's invoke step reports.
		/// </summary>
		public bool InvokeActions(SimPlayerChallenger opponent)
		{
			SimPlayerAgent agentByID = this.simManager.GetAgentByID(this.currentAgentId);
			SimTargetManager targetManager = agentByID.targetManager;
			return agentByID.InvokeActionState(this.simManager, targetManager.GetSelectedEnemy(this.simManager, opponent, false));
		}

		/// <summary>
		/// Polled after InvokeActions. Returns true at once if the agent no longer has a turn.
		/// Otherwise it advances the action; when the action completes, the agent's turn ends, it
		/// is marked as having acted and its action is dropped. False means the action is still
		/// running.
		/// </summary>
		public bool UpdateActions()
		{
			SimPlayerAgent agentByID = this.simManager.GetAgentByID(this.currentAgentId);
			if (!agentByID.HasTurn())
			{
				return true;
			}
			if (agentByID.UpdateActionState(this.simManager))
			{
				agentByID.ResetActionEnumerator();
				agentByID.hasTurn = false;
				agentByID.hasActedThisTurn = true;
				agentByID.RemoveCurrentAction();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only AI control counts as autoplay; IsAnyPlayerControl covers local and remote players.
		/// </summary>
		public bool IsAutoplay()
		{
			return this.controlType == ControlType.AI;
		}

		public bool IsAnyPlayerControl()
		{
			return this.controlType == ControlType.Player || this.controlType == ControlType.RemotePlayer;
		}

		public bool HasTaunted()
		{
			return !(this.GetTauntedAgent(this.simManager) == null);
		}

		/// <summary>
		/// Returns the first agent in playerAgents order that is taunted, alive, still has a turn
		/// and is visible.
		/// </summary>
		public SimPlayerAgent GetTauntedAgent(BlackSimManager bSimManager)
		{
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].IsTaunted(bSimManager) && this.playerAgents[i].isAlive && this.playerAgents[i].HasTurn() && this.playerAgents[i].isVisible)
				{
					return this.playerAgents[i];
				}
			}
			return null;
		}

		public bool HasEddie()
		{
			return this.eddieAgents != null && this.eddieAgents.Count > 0;
		}

		/// <summary>
		/// Builds the AI attack order from visible agents, drawing from the manager's Rng. The list
		/// is always shuffled; when Rng.Next(0, 4) yields 1 to 3 (three chances in four), it is
		/// then sorted by attackOrder, otherwise the shuffled order stands. Dead visible agents
		/// stay in the list; GetActiveAIAgent skips them later.
		/// </summary>
		public void OrderAgentsForAttack()
		{
			List<SimPlayerAgent> list = new List<SimPlayerAgent>();
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].isVisible)
				{
					SimPlayerAgent item = this.playerAgents[i];
					list.Add(item);
				}
			}
			SimUtils.ShuffleList<SimPlayerAgent>(this.simManager.Rng, list);
			if (this.simManager.Rng.Next(0, 4) > 0)
			{
				list.Sort((SimPlayerAgent a, SimPlayerAgent b) => a.attackOrder.CompareTo(b.attackOrder));
			}
			this.agentIdsAttackOrderList.Clear();
			for (int j = 0; j < list.Count; j++)
			{
				this.agentIdsAttackOrderList.Add(list[j].GetObjectId());
			}
		}

		/// <summary>
		/// Stores the agent's id and its position in playerAgents. If the agent isn't in this
		/// side's list, the id is still stored and an error is logged.
		/// </summary>
		public void SetCurrentAgent(SimPlayerAgent agent)
		{
			this.currentAgentId = agent.GetObjectId();
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				if (this.playerAgents[i].GetObjectId() == agent.GetObjectId())
				{
					this.currentAgentIndex = i;
					return;
				}
			}
			GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 5242) + agent);
		}

		/// <summary>
		/// Points at the first agent in playerAgents, so the list must not be empty.
		/// </summary>
		public void ResetCurrentAgent()
		{
			this.currentAgentIndex = 0;
			this.currentAgentId = this.playerAgents[this.currentAgentIndex].GetObjectId();
		}

		/// <summary>
		/// Resets only the index; currentAgentId keeps its value.
		/// </summary>
		public void PrepareAutoPlayIndexes()
		{
			this.currentAgentIndex = 0;
		}

        /// <summary>
        /// Under AI control, moves on only when the agent at the current index has no turn left.
        /// Past the end of the order, it scans from the start for the first live agent that still
        /// has a turn.
        /// </summary>
        public void NextAIAgent()
		{
			if (this.IsAutoplay())
			{
				if (!this.simManager.GetAgentByID(this.agentIdsAttackOrderList[this.currentAgentIndex]).HasTurn())
				{
					this.currentAgentIndex++;
					if (this.currentAgentIndex >= this.agentIdsAttackOrderList.Count)
					{
						for (int i = 0; i < this.agentIdsAttackOrderList.Count; i++)
						{
							if (this.simManager.GetAgentByID(this.agentIdsAttackOrderList[i]).isAlive && this.simManager.GetAgentByID(this.agentIdsAttackOrderList[i]).HasTurn())
							{
								this.currentAgentIndex = i;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the side's flag and copies it onto every agent, hidden and dead ones included.
		/// </summary>
		public void SetImmortality(bool isImmortal)
		{
			this.isImmortal = isImmortal;
			for (int i = 0; i < this.playerAgents.Count; i++)
			{
				this.playerAgents[i].isImmortal = isImmortal;
			}
		}
	}
}
