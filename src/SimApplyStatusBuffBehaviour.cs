/*
 * A status effect whose action depends on its buffStatus string. Initialize settles conditionValue
 * and, unless the status starts disabled, runs a one-off action through the whichCondition table:
 * cleansing FALLEN effects, removing DOTs, shifting durations, counting turns or marking permanent
 * death. OnUpdate re-fires effectBundles every update while the status is enabled and the agent is
 * visible. OnCleanUp sets health for FINISHED, and OnEventTrigger turns a pre-heal into a revive
 * for DOTSecond. IsEnabled is state shared by all these hooks, and OnOverrideByNewEffect can hand
 * it to a replacing status.
 */
using Lornetro;
using blackcomb.common.random;
using common.x.tinyjson;
using GARLETOR;
using System;
using System.Collections.Generic;

[Serializable]
public class SimApplyStatusBuffBehaviour : SimEffectBehaviour
{
    /// <summary>
    /// Health value written by OnCleanUp when a FINISHED status ends on a visible agent.
    /// </summary>
    private const int VERY_DEATH_AMOUNT = -500000;

    #region Fields

    [StringDropDown(typeof(SimPlayerAgentBuffTypes))]
    public string buffStatus;
    [ReorderableList]
	public List<SimEffectBundle> effectBundles;
	
	#endregion

	/// <summary>
	/// Set only in code, never by the inspector or JSON. The constructors, Initialize, the
	/// turn-counting case and OnOverrideByNewEffect pass it on.
	/// </summary>
	[Exclude]
	public int conditionValue { get; private set; }

	public SimApplyStatusBuffBehaviour() : base()
	{
	}
	
	public SimApplyStatusBuffBehaviour(SimApplyStatusBuffBehaviour copyFrom) : base(copyFrom)
	{
		buffStatus = copyFrom.buffStatus;
		// Carried over so that a clone keeps the magnitude already settled by Initialize.
		conditionValue = copyFrom.conditionValue;
		effectBundles = SimEffectBundleEx.Clone(copyFrom.effectBundles);
	}

	#region Override
	public override SimEventBehaviour Clone()
	{
		SimApplyStatusBuffBehaviour clone = new SimApplyStatusBuffBehaviour(this);
		return clone;
	}
	
	public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
        base.Initialize(simManager, selfId, selfTargetId);
        
        SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);

        // AMOUNT uses the raw effectValue. Every other value type is computed from the agents and
        // the instance.
        int setValue = (parameters.effectValueType == SimEffectValueTypes.AMOUNT) ? parameters.effectValue : SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
        
		// Compares magnitudes, so a weaker value never replaces a stronger one of either sign.
		// With conditionValue 5, a new value of -3 leaves 5, and -7 replaces it. On a fresh status
		// conditionValue is 0, so any value is accepted.
		if(System.Math.Abs(setValue) >= System.Math.Abs(conditionValue))
		{
			// Zero becomes 1, so once this branch runs conditionValue is never zero.
			conditionValue = (setValue == 0) ? 1 : setValue;
		}

		// A FrontEnd status on an agent holding the STANDBY condition starts disabled. It then
		// skips its action, the update effects and the cleanup below.
		if (buffStatus == CleansePriority.FrontEnd && agent.HasConditionDebuff(StringManager.STANDBY, checkNewEffects: true))
		{
			this.IsEnabled = false;
		}
		
		if (IsEnabled)
		{
			ProcessCondition(simManager, agent, buffStatus);
		}
	}

	public override SimEventState OnUpdate(BlackSimManager simManager)
	{
		// A disabled BackEnd status is checked again on every update and becomes enabled once the
		// agent no longer has the checked condition debuff.
		if (IsEnabled == false && buffStatus == CleansePriority.BackEnd)
		{
			var victim = simManager.GetAgentByID(instance.selfId);
			IsEnabled = !victim.HasConditionDebuff(StringManager.STSEXUAL_ASSAULT, checkNewEffects: true);
		}
		
		if (IsEnabled)
		{
            SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
			if (agent.isVisible)
			{
				// Recomputed each update rather than read from conditionValue, so changes to stats
				// during the effect show up in the provoked bundles.
				int setValue = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
				SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, setValue);
			}
		}
		return base.OnUpdate(simManager);
	}

	public override void OnCleanUp(BlackSimManager simManager)
	{
		// A disabled status returns here, before base.OnCleanUp runs.
		if (IsEnabled == false)
		{
			return;
		}

		SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
		if (agent.isVisible)
		{
			// Only FINISHED has a case. Any other status leaves health unchanged.
			switch (buffStatus)
			{
				case BuffDebuff.FINISHED:
					agent.healthPoints = VERY_DEATH_AMOUNT;
					break;
			}
		}
		
		base.OnCleanUp(simManager);
	}
	
	private void CleanseSingle(BlackSimManager simManager, SimPlayerAgent selfAgent)
	{
		// Picks one removable FALLEN effect, excluding seal behaviours and STUN or STUN_REAR
		// debuffs, and removes it.
		IList<SimEffectBehaviour> fallenEffects = selfAgent.GetAllActiveEffectsByCategory(EffectCategory.FALLEN);

		if (fallenEffects.Count == 0)
		{
			return;
		}

		// Walks backwards so that RemoveAt never shifts an index the loop has yet to visit.
		for(int i = fallenEffects.Count-1; i >= 0; i-- )
		{
			var seal = fallenEffects[i] as SimSealAbilityBehaviour;
			var debuff = fallenEffects[i] as SimApplyStatusDebuffBehaviour;
			if (seal != null || (debuff != null && (debuff.debuffStatus == DebuffState.STUN || debuff.debuffStatus == DebuffState.STUN_REAR)))
			{
				fallenEffects.RemoveAt(i);
			}
		}
		
		if (fallenEffects.Count == 0)
		{
			return;
		}
			
		int simFrame = simManager.ActiveState.CurrentFrame;
		int victimId = selfAgent.GetObjectId();
		// A new provider seeded from the current frame and the agent's id makes the pick depend on
		// those two values.
		var tempRandom = new HashExRandomProvider(simFrame, victimId);
		int effectIndex = tempRandom.Next(fallenEffects.Count);
		SimEffectBehaviour effectToRemove = fallenEffects[effectIndex];
		// Matching both id and instanceId removes only the chosen instance, not other copies of
		// the same effect.
		selfAgent.RemoveEffect(simManager, e => {return e.id == effectToRemove.id && e.instanceId == effectToRemove.instanceId;}, true);
	}

	private void HandlePassiveImmunity(BlackSimManager simManager, SimPlayerAgent selfAgent)
	{
		// Acts only for passive spawns and only while the turn count is still 0. Later calls do
		// nothing.
		if (IsPassiveSpawn() && simManager.GetAgentTurnCount() == 0)
		{
			bool isTalismanSpawn = IsTalismanPassiveSpawn();

			selfAgent.RemoveEffectsByCategory(simManager, EffectCategory.FALLEN, true, true, true, isTalismanSpawn);
		}
	}

	private void ProcessCondition(BlackSimManager simManager, SimPlayerAgent selfAgent, string buff)
	{
		// A null buff, or one missing from whichCondition, performs no action, but ShowKicker
		// below still runs.
		if (buff != null)
        {
            int whichBuff;
            if(whichCondition.TryGetValue(buff, out whichBuff))
            {
                switch (whichBuff)
                {
                    case 0:
                        HandlePassiveImmunity(simManager, selfAgent);
                        break;
                    case 1:
                        selfAgent.RemoveEffectsByCategory(simManager, EffectCategory.FALLEN, true, true, true, false);
                        break;
                    case 2:
                        CleanseSingle(simManager, selfAgent);
                        break;
                    case 3:
                        selfAgent.RemoveEffect(simManager, CheckEffectDOT);
                        break;
                    case 4:
                        SimBaseStatUtils.AdjustEffectDuration(simManager, selfAgent, EffectCategory.FALLEN, conditionValue);
                        break;
                    case 5:
                        // Case 4 lengthens FALLEN durations by conditionValue and this case
                        // shortens them by the same amount, which is why that value is never zero.
                        SimBaseStatUtils.AdjustEffectDuration(simManager, selfAgent, EffectCategory.FALLEN, -conditionValue);
                        break;
                    case 6:
                        // Overwrites the magnitude settled in Initialize with the referee's
                        // current agent turn counter.
                        conditionValue = simManager.ActiveState.matchReferee.agentTurnCounter;
                        break;
                    case 7:
                        selfAgent.isPermDead = true;
                        break;
                }
            }
        }
			
		ShowKicker(simManager);
	}
	/// <summary>
	/// Maps buffStatus strings to ProcessCondition cases. The initializer calls Add, so a duplicate
	/// key would throw when the type is initialized. DOTSecond has no entry and is handled only in
	/// OnEventTrigger.
	/// </summary>
	private static Dictionary<string, int> whichCondition = new Dictionary<string, int>(8)
    {
        {CleansePriority.FrontEnd, 0},
        {CleansePriority.TappedDaze, 1},
        {CleansePriority.BackEnd, 2},
        {CleansePriority.DOTFirst, 3},
        {CleansePriority.EffectDurationUp, 4},
        {CleansePriority.EffectDurationDown, 5},
        {CleansePriority.TurnCounting, 6},
        {BuffDebuff.FINISHED, 7},
    };

	public override void OnOverrideByNewEffect(BlackSimManager bSimManager, SimEffectBehaviour sebNew, SimPlayerAgent selfAgent)
	{
		// When conditions append, the replacing status inherits conditionValue and IsEnabled. Its
		// duration is raised to at least the old activationDuration: a new duration of 2 against
		// an old 5 becomes 5. Here sebNew must be a SimApplyStatusBuffBehaviour, because otherwise
		// the as-cast yields null and the next line throws. The base override does not run in this
		// branch.
		if (statusRuleType == SimEffectDefinitionManager.StatusRuleType.APPEND_CONDITION)
		{
			SimApplyStatusBuffBehaviour newStatus = sebNew as SimApplyStatusBuffBehaviour;
			newStatus.conditionValue = this.conditionValue;
			if(newStatus.parameters.effectDuration < this.activationDuration)
			{
				newStatus.parameters.effectDuration = this.activationDuration;
			}

			newStatus.IsEnabled = this.IsEnabled;
		}
		else
		{
			base.OnOverrideByNewEffect(bSimManager, sebNew, selfAgent);
		}
	}

	public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
    {
        if(IsEnabled && triggerType == SimEventTriggerTypes.PreHealed && buffStatus == CleansePriority.DOTSecond)
        {
            // Targets with the HasSTATUS_IMMUNE condition are not revived, and the status stays in
            // place.
            if (!targetAgent.HasConditionDebuff(StringManager.HasSTATUS_IMMUNE, true))
            {
                // Multiplication comes before integer division, so maxHP 1200 with effectValue 25
                // gives 300 and fractions are dropped.
                int healthReviveVal = targetAgent.maxHP * parameters.effectValue / 100;
                targetAgent.ReviveBuff(simManager, healthReviveVal);

                BlackSimEvent eventReplicate = new BlackSimEvent(BlackSimEvent.Type.AgentRevived, sourceAgent, targetAgent, id);
                // The third iData entry is 1 only when the factions differ and the parent action
                // is Special.
                bool isCounterRevive = (targetAgent.faction != sourceAgent.faction && effectVar.parentActionCategory == SimActionCategory.Special);
                eventReplicate.iData = new int[]{targetAgent.animationTriggerId, 1, (isCounterRevive)?1:0 };
                simManager.AddSimEvent(eventReplicate);

                targetAgent.RemoveAllEffectsWithId(simManager, id); //Remove self to prevent infinity
            }
        }

        return base.OnEventTrigger(simManager, triggerType, sourceAgent, targetAgent, effectVar, originalValue, ref adjustedValue, ref dmgMagnitude);
    }

	#endregion
	/// <summary>
	/// The predicate used by the DOTFirst case. It matches every DOT except those in the SUICIDE
	/// category.
	/// </summary>
	private bool CheckEffectDOT(SimEffectBehaviour seb)
    {
	    return (seb.isDOT && seb.effectCategory != EffectCategory.SUICIDE);
    }
	
}
