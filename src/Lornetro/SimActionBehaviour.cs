/*
 * The ability an agent uses on its turn. It is built empty for data loading or copied from another
 * through Clone. OnInvoke charges the acting team before the base behaviour runs.
 * AddEventActionInvoke and OnExpire post sim events that carry the action's id. IsTargetingAlly
 * reads the targeting of the effect bundles. Fields marked Exclude are runtime state that the JSON
 * serialiser skips.
 */
using System;
using System.Collections.Generic;
using common.x.tinyjson;
using GARLETOR;

namespace Lornetro
{
    /// <summary>
    /// An ability an agent uses on its turn: what it costs, which time period and category it
    /// belongs to, and the effect bundles it applies when it resolves.
    /// </summary>
    [Serializable]
    public class SimActionBehaviour : SimEventBehaviour, IEffectBundleOwner
    {
        public SimActionCategory actionCategory = SimActionCategory.Primary;
        public SimTimePeriods eventTimePeriod = SimTimePeriods.Present;
        public int energyCost;
        public int numberOfHitEvents = 1;
        public bool canTriggerAugment;

        public string interactionGainType;
        public int goodGainPercent;
        public int perfectGainPercent;

        public List<SimEffectBundle> effectBundles = new List<SimEffectBundle>();

        [Exclude]
        public InteractionResultType lastResultType = InteractionResultType.INVALID;

        [Exclude]
        IList<SimEffectBundle> IEffectBundleOwner.EffectBundles
        {
            get { return effectBundles; }
        }

        public SimActionBehaviour() : base(SimEventTypes.Action, SimDataTypes.Actions)
        {
        }

        public SimActionBehaviour(SimActionBehaviour copyFrom) : base(copyFrom)
        {
            actionCategory = copyFrom.actionCategory;
            eventTimePeriod = copyFrom.eventTimePeriod;
            energyCost = copyFrom.energyCost;
            numberOfHitEvents = copyFrom.numberOfHitEvents;
            canTriggerAugment = copyFrom.canTriggerAugment;
            interactionGainType = copyFrom.interactionGainType;
            goodGainPercent = copyFrom.goodGainPercent;
            perfectGainPercent = copyFrom.perfectGainPercent;
            effectBundles = copyFrom.effectBundles.Clone();
            lastResultType = copyFrom.lastResultType;
        }

        public override SimEventBehaviour Clone()
        {
            return new SimActionBehaviour(this);
        }

        public bool IsTargetingAlly()
        {
            if (effectBundles == null)
            {
                return false;
            }
            // Returns true as soon as any bundle targets allies, including the kind that excludes
            // the caster. A null list, or no such bundle, gives false.
            for (int i = 0; i < effectBundles.Count; i++)
            {
                string target = effectBundles[i].statusTarget;
                if (target == SimSystemAgentTargeting.EffectTargetingMethods.TargetAlly || target == SimSystemAgentTargeting.EffectTargetingMethods.TargetAllyNotSelf)
                {
                    return true;
                }
            }
            return false;
        }

        // The acting team pays as the ability is used: its energy cost for a secondary ability, the
        // full special bar for a special one (CanAffordAction checks both before).
        public override void OnInvoke(BlackSimManager simManager)
        {
            // With no affected agent the charge is skipped, but the base invoke still runs.
            SimPlayerAgent self = GetAffectedAgent(simManager);
            if (self != null)
            {
                SimPlayerChallenger team = simManager.GetPlayerChallengerByFaction(self.faction);
                // Primary and skill actions pay nothing here, and neither does a secondary action
                // whose cost is zero or negative. Example: energyCost 3 adds -3 energy to the
                // team, with the agent as both source and target.
                if (actionCategory == SimActionCategory.Secondary && energyCost > 0)
                {
                    team.AddEnergy(self.GetObjectId(), self.GetObjectId(), -energyCost);
                }
                else if (actionCategory == SimActionCategory.Special)
                {
                    // A special empties the special bar to zero, whatever level it was at.
                    team.SetSpecialPoints(0);
                }
            }
            base.OnInvoke(simManager);
        }

        protected void AddEventActionInvoke(BlackSimManager simManager)
        {
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.ActionInvoke, GetAffectedAgent(simManager), GetAffectedTargetAgent(simManager), id);
            // iData carries, in this order, the action id, the source animation trigger id, the
            // category and the time period, all as ints.
            simEvent.iData = new int[] { id, instance.sourceAnimationTriggerId, (int)actionCategory, (int)eventTimePeriod };
            simManager.AddSimEvent(simEvent);
        }

        public override void OnExpire(BlackSimManager simManager)
        {
            // The base expiry runs first. The expire event then names the agent as both source and
            // target and carries the instance id.
            base.OnExpire(simManager);
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.ActionExpire, GetAffectedAgent(simManager), GetAffectedAgent(simManager), id);
            simEvent.iData = new int[] { instanceId };
            simManager.AddSimEvent(simEvent);
        }
    }
}
