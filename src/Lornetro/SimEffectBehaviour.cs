/*
 * Defines a timed effect whose activationDuration counts down from parameters.effectDuration, with
 * each lifecycle step posting a BlackSimEvent that carries an int payload to the sim manager.
 * Initialize must run before OnUpdate, OnExpire or OnRefresh, because it seeds the duration and
 * those methods read parameters. OnUpdate decrements and then posts a refresh, and OnExpire forces
 * the duration to 0 and posts an expire. OnOverrideByNewEffect merges durations with an incoming
 * effect according to statusRuleType. Effects sort by execution group, then by index within the
 * group.
 */
using System;
using common.x.tinyjson;
using GARLETOR;

namespace Lornetro
{
	[Serializable]
	public class SimEffectBehaviour : SimEventBehaviour, IComparable<SimEffectBehaviour>, IOrderedEffect
	{
				public const int BASIC_EFFECT_PRIORITY = 0;
				public const int HIGHER_EFFECT_PRIORITY = 1;
		public const string Category_AllEffects = SimBaseStatUtils.EFFECT_TYPE__ANY;
		public const string Category_Debuff = SimEffectCategory.DEBUFF;
		public const string Category_DamageHP = "DamageHP";
		public const string Category_IncomingDamage = "IncomingDamage";

		[ExcludeIfDefault]
		public string noTargetKickerText;
		[StringDropDown(typeof(TextKickerColor))]
		public string kickerColor;

		public int effectPriority;
		public int activationDuration;

				public int effectExecutionGroup;
				public int effectExecutionIndex;
		public bool removeOnCasterDeath;
		public bool canBeConsumed;
		public bool isBossImmune;
				public bool isDOT;

		/// <summary>
		/// Reassigns the same defaults as the field initializers below and enables the effect.
		/// </summary>
		public SimEffectBehaviour() : base(SimEventTypes.Effect, SimDataTypes.Effects)
		{
			kickerText = string.Empty;
			expireType = SimEffectExpireType.User;
			effectCategory = SimEffectCategory.Generic;
			statusRuleType = SimEffectStatusRuleType.Temporary;
			damageType = SimEventDamageTypes.Effect;
			IsEnabled = true;
		}
		public string kickerText = string.Empty;

		[StringDropDown(typeof(SimEffectExpireType))]
		public string expireType = SimEffectExpireType.User;
		[StringDropDown(typeof(SimEffectCategory))]
		public string effectCategory = SimEffectCategory.Generic;
		[StringDropDown(typeof(SimEffectStatusRuleType))]
		public string statusRuleType = SimEffectStatusRuleType.Temporary;
		[StringDropDown(typeof(SimEventDamageTypes))]
		public string damageType = SimEventDamageTypes.Effect;

		/// <summary>
		/// parameters is cloned rather than shared, so editing the copy's effect values leaves the
		/// source untouched; the runtime flags fromCaster, isConsumed and ignoreExpireEffects are
		/// carried over too.
		/// </summary>
		public SimEffectBehaviour(SimEffectBehaviour copyFrom) : base(copyFrom)
		{
			kickerText = copyFrom.kickerText;
			noTargetKickerText = copyFrom.noTargetKickerText;
			kickerColor = copyFrom.kickerColor;
			effectPriority = copyFrom.effectPriority;
			effectCategory = copyFrom.effectCategory;

						effectExecutionGroup = copyFrom.effectExecutionGroup;
						effectExecutionIndex = copyFrom.effectExecutionIndex;

			activationDuration = copyFrom.activationDuration;
			statusRuleType = copyFrom.statusRuleType;
			damageType = copyFrom.damageType;
			expireType = copyFrom.expireType;
			isBossImmune = copyFrom.isBossImmune;
						isDOT = copyFrom.isDOT;

			fromCaster = copyFrom.fromCaster;
			isConsumed = copyFrom.isConsumed;
			ignoreExpireEffects = copyFrom.ignoreExpireEffects;
			canBeConsumed = copyFrom.canBeConsumed;
			removeOnCasterDeath = copyFrom.removeOnCasterDeath;
			parameters = copyFrom.parameters != null ? copyFrom.parameters.Clone() : null;
			IsEnabled = copyFrom.IsEnabled;
		}


		[Exclude]
		public bool fromCaster { get; set; }

		[Exclude]
		public bool isConsumed { get; set; }

		[Exclude]
		public bool ignoreExpireEffects { get; set; }

		[Exclude]
		public SimEffectVariables parameters { get; set; }

		[Exclude]
		public bool IsEnabled { get; set; }

		public override SimEventBehaviour Clone() { return new SimEffectBehaviour(this); }

		public virtual SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "") { return SimEventTriggerResults.Continue; }

		/// <summary>
		/// activationDuration encodes the state: below 0 never expires, 0 is expired and above 0 is
		/// turns left, so IsActive is also true for infinite effects.
		/// </summary>
		public bool hasInfiniteLifetime { get { return activationDuration < 0; } }
		public bool IsActive() { return activationDuration != 0; }
		public bool HasExpired() { return activationDuration == 0; }

		public bool IsPassiveSpawn()
		{
			if (parameters == null)
				return false;
			return parameters.isPassiveSpawn || parameters.isTalismanPassiveSpawn;
		}

		public bool IsTalismanPassiveSpawn()
		{
			if (parameters == null)
				return false;
			return parameters.isTalismanPassiveSpawn;
		}

		public virtual void OnChallengerTurnEnd(BlackSimManager simManager) { }

		public virtual void OnAgentTurnEnd(BlackSimManager simManager) { }

		/// <summary>
		/// Only positive durations tick, so infinite (negative) and expired (0) effects are left as
		/// they are; e.g. 3 becomes 2 with the default deduction.
		/// </summary>
		public void ReduceDuration(int normalDeduction = 1)
		{
			if (activationDuration > 0)
			{
				activationDuration -= normalDeduction;
			}
		}
		public virtual int GetDuration()
		{
			return activationDuration;
		}


		/// <summary>
		/// parameters must be set before this call, since it is read without a null check; each
		/// call restarts the countdown and clears the consumed and ignore-expire flags.
		/// </summary>
		public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
		{
			base.Initialize(simManager, selfId, selfTargetId);
			activationDuration = parameters.effectDuration;
			ignoreExpireEffects = false;
			isConsumed = false;
		}

		public void SendInvokeEvent(BlackSimManager simManager)
		{
			SimPlayerAgent sourceAgent = GetSourceAgent(simManager);
			SimPlayerAgent affectedAgent = GetAffectedAgent(simManager);
			bool isPassiveSpawn = IsPassiveSpawn();

			fromCaster = false;
			// fromCaster is set only for Duration expiry on non-passive effects, when the effect
			// sits on its own source agent or the affected agent is not visible; every other case
			// leaves it false.
			if (expireType == SimEffectExpireType.Duration && isPassiveSpawn == false)
			{
								if (instance.selfId == instance.sourceId || affectedAgent.isVisible == false)
				{
					fromCaster = true;
				}
			}

			// iData holds the parent behaviour id, instance id, current duration, source animation
			// trigger id, passive-spawn flag and talisman-passive flag, with the flags as 1 or 0.
			BlackSimEvent bSimEvent = new BlackSimEvent(BlackSimEvent.Type.EffectInvoke, sourceAgent, affectedAgent, id) {
								iData = new int[] { parameters.parentBehaviourId, instanceId, GetDuration(), instance.sourceAnimationTriggerId, isPassiveSpawn ? 1 : 0, IsTalismanPassiveSpawn() ? 1 : 0 } 
			};
			simManager.AddSimEvent(bSimEvent);
		}
		public override void OnInvoke(BlackSimManager simManager)
		{
			base.OnInvoke(simManager);
		}

		public override SimEventState OnUpdate(BlackSimManager simManager)
		{
			// Decrementing before OnRefresh makes the refresh event carry the turns left after
			// this tick, e.g. 2 is posted as 1.
			ReduceDuration();
			OnRefresh(simManager);
			return base.OnUpdate(simManager);
		}

		/// <summary>
		/// OnExpire zeroes the duration first, so the refresh that follows posts 0, without VFX.
		/// </summary>
		public void OnExpireRefreshIcon(BlackSimManager simManager)
		{
			OnExpire(simManager);
			OnRefresh(simManager, false);
		}

		public override void OnExpire(BlackSimManager simManager)
		{
			SimPlayerAgent sourceAgent = GetSourceAgent(simManager);
			SimPlayerAgent affectedAgent = GetAffectedAgent(simManager);

			// Zeroed before the event is built, so iData[2] of an expire event is always 0.
			activationDuration = 0;
			int originalParentId = parameters.parentBehaviourId;
			// Consumption is reported only for effects with canBeConsumed; isConsumed alone gives
			// 0.
			int isConsumedInt = (canBeConsumed && isConsumed) ? 1 : 0;
			BlackSimEvent bSimEvent = new BlackSimEvent(BlackSimEvent.Type.EffectExpire, sourceAgent, affectedAgent, id) {
				iData = new int[] { originalParentId, instanceId, activationDuration, isConsumedInt } 
			};
			simManager.AddSimEvent(bSimEvent);
			base.OnExpire(simManager);
		}

		/// <summary>
		/// forceRemoveIcon posts a duration of 0 without changing activationDuration, so the effect
		/// itself keeps running.
		/// </summary>
		public virtual void OnRefresh(BlackSimManager bSimManager, bool useVFX = true, bool forceRemoveIcon = false)
		{
			SimPlayerAgent sourceAgent = GetSourceAgent(bSimManager);
			SimPlayerAgent affectedAgent = GetAffectedAgent(bSimManager);
			int originalParentId = parameters.parentBehaviourId;

			//iData[0] - Parent behaviour id, iData[1] - Instance id, iData[2] - EffectDuration, iData[3] - Use vfx
			int effectDuration = forceRemoveIcon ? 0 : activationDuration;
			BlackSimEvent bSimEvent = new BlackSimEvent(BlackSimEvent.Type.EffectRefresh, sourceAgent, affectedAgent, id) {
				iData = new int[] { originalParentId, instanceId, effectDuration, useVFX ? 1 : 0 } 
			};
			bSimManager.AddSimEvent(bSimEvent);
		}

		public virtual void OnOverrideByNewEffect(BlackSimManager bSimManager, SimEffectBehaviour sebNew, SimPlayerAgent selfAgent)
		{
			// Called on the existing effect with the incoming one; only Temporary and
			// NonStackableLongest adjust durations and refresh, and every other rule type does
			// nothing here.
			switch (statusRuleType)
			{
				case SimEffectStatusRuleType.Temporary:
					{
						// A shorter incoming effect is raised to this one's remaining turns, e.g.
						// existing 3 and new 2 leaves the new effect at 3; a longer one keeps its
						// own duration.
						if (sebNew.parameters.effectDuration < activationDuration)
						{
							sebNew.parameters.effectDuration = activationDuration;
							sebNew.activationDuration = sebNew.parameters.effectDuration;
						}

						OnRefresh(bSimManager);
					}
					break;

				case SimEffectStatusRuleType.NonStackableLongest: // lasts as long as the longest duration
					{
						if (activationDuration <= sebNew.activationDuration)
						{
												// With TurnStart or TurnEnd expiry one extra turn is
												// added, e.g. existing 2 and new 3 gives 4, while
												// other expiry types take 3; if this effect already
												// lasts longer it is left unchanged.
												if(expireType == SimEffectExpireType.TurnStart || expireType == SimEffectExpireType.TurnEnd)
													activationDuration = sebNew.activationDuration + 1;
												else
													activationDuration = sebNew.activationDuration;
													
						}
						OnRefresh(bSimManager);
						ShowKicker(bSimManager);
					}
					break;
				case SimEffectStatusRuleType.NonStackableHighest:
				case SimEffectStatusRuleType.NonStackableUnique:
					{
					}
					break;
				case SimEffectStatusRuleType.Stackable: // stacks on one another
				case SimEffectStatusRuleType.Unlimited: // stacks on one another, as many times as triggered
				default:
					break;
			}
		}

		public override bool ShouldAddToActiveEffects(BlackSimManager simManager)
		{
			// Passive spawns join the active effects only if the affected agent accepts them; all
			// other effects always do.
			if (IsPassiveSpawn())
			{
				SimPlayerAgent affAgent = GetAffectedAgent(simManager);
				return affAgent.CanApplyEffect(simManager, this, true);
			}
			return true;
		}

		public void ShowKicker(BlackSimManager bSimManager)
		{
			ShowKicker(bSimManager, kickerText);
		}

		/// <summary>
		/// Posts nothing for a null or empty message, a missing instance, or a null or invisible
		/// kicker agent; with no agent given, it uses the agent whose id is instance.selfId.
		/// </summary>
		public void ShowKicker(BlackSimManager bSimManager, string kickerMessage, bool triggerNow = false, SimPlayerAgent kickerAgent = null)
		{
			if (string.IsNullOrEmpty(kickerMessage))
				return;
			if (instance == null)
				return;

			SimPlayerAgent kickerPlayerAgent = kickerAgent == null ? bSimManager.GetAgentByID(instance.selfId) : kickerAgent;
			if (kickerPlayerAgent == null || !kickerPlayerAgent.isVisible)
				return;
			// iData[0] is -1 when triggerNow is set and otherwise the source animation trigger id.
			BlackSimEvent bSimEvent = new BlackSimEvent(BlackSimEvent.Type.DisplayKicker, null, kickerPlayerAgent)
			{
				stringData = new string[] { kickerMessage, kickerColor },
				iData = new int[] { triggerNow ? -1 : instance.sourceAnimationTriggerId }
			};

			bSimManager.AddSimEvent(bSimEvent);
		}



				public int GetGroupIndex()
				{
						return effectExecutionGroup;
				}

				public int GetExecutionIndex()
				{
						return effectExecutionIndex;
				}

		/// <summary>
		/// Orders by execution group first and by index only within the same group, so group 1
		/// index 5 sorts before group 2 index 0.
		/// </summary>
		public virtual int CompareTo(SimEffectBehaviour eb)
		{
						if (effectExecutionGroup != eb.effectExecutionGroup)
				return effectExecutionGroup.CompareTo(eb.effectExecutionGroup);

			return effectExecutionIndex.CompareTo(eb.effectExecutionIndex);

		}

		/// <summary>
		/// Returns 1 whenever either argument is null, both included, so a null never compares as
		/// equal or smaller.
		/// </summary>
		public static int Compare(SimEffectBehaviour x, SimEffectBehaviour y)
		{
			int returnVal = 1;

			if (x != null && y != null)
			{
				returnVal = x.CompareTo(y);
			}

			return returnVal;
		}
	}
}
