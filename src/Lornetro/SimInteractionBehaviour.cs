/*
 * Drives an action whose outcome comes from a player or AI result. On invoke, Special actions are
 * resulted at once as GOOD, while other actions post an InteractionInvoke event and wait. While no
 * final result exists, OnUpdate returns Busy and interrupts other events. InsertInteractionResult
 * stores the result, may replace it with a weighted roll for AI-controlled, taunted or
 * force-resolved agents, and sets the result modifier. On a final result it marks the interaction
 * resulted and posts an InteractionResulted event. Each OnUpdate with a pending result calls the
 * ProcessUpdate hook, and the first OnUpdate after resulting calls PostUpdate and completes.
 */
using GARLETOR;
using System;

using common.x.tinyjson;
using Lornetro;

namespace Lornetro
{
    public abstract class SimInteractionBehaviour : SimActionBehaviour
    {
        /// <summary>
        /// Set once a final result arrives or a Special action auto-fires. Until then OnUpdate
        /// keeps returning Busy.
        /// </summary>
        protected bool isInteractionResulted { get; set; }
        /// <summary>
        /// Counts the OnUpdate calls that ran ProcessUpdate. The copy constructor copies it.
        /// </summary>
        protected int ProcessCount { get; private set; }
        /// <summary>
        /// While true, every OnUpdate call runs ProcessUpdate again with lastResultType. Only an
        /// INVALID final result clears it.
        /// </summary>
        bool shouldProcessUpdate = false;

        /// <summary>
        /// Modifier from SimBaseStatUtils.GetModifierForResult for the last result. It is set only
        /// when a result is processed.
        /// </summary>
        private int resultModifier { get; set; }

        // Variables used to identify how interactions should be resulted
        public bool isForcedResolving { get; set; }

        [Exclude]
        public bool IgnoreAugments { get; set; } = false;

        public SimInteractionBehaviour() : base()
        {

        }

        public SimInteractionBehaviour(SimInteractionBehaviour copyFrom) : base(copyFrom)
        {
            // Private interaction progress is copied too, so a clone taken mid-interaction resumes
            // with the same result and processing state.
            resultModifier = copyFrom.resultModifier;
            isInteractionResulted = copyFrom.isInteractionResulted;
            lastResultType = copyFrom.lastResultType;
            shouldProcessUpdate = copyFrom.shouldProcessUpdate;
            isForcedResolving = copyFrom.isForcedResolving;
            ProcessCount = copyFrom.ProcessCount;
            IgnoreAugments = copyFrom.IgnoreAugments;
        }

        public void SetIsFromRevenge(bool isFromRevenge)
        {
            // With no effect bundles there is nothing to flag, so the call does nothing.
            if (effectBundles == null)
            {
                return;
            }

            for (int i = 0; i < effectBundles.Count; i++)
            {
                effectBundles[i].IsFromRevenge = isFromRevenge;
            }
        }

        public void SetIsFromReflect(bool isFromReflect)
        {
            if (effectBundles == null)
            {
                return;
            }

            for (int i = 0; i < effectBundles.Count; i++)
            {
                effectBundles[i].IsFromReflect = isFromReflect;
            }
        }

        public override void OnInvoke(BlackSimManager simManager)
        {
            // Special Behaviours auto-fire interactions
            if(actionCategory == SimActionCategory.Special)
            {
                // Set default results to automatically hit and have default power
                lastResultType = InteractionResultType.GOOD;
                // Enabling processing and marking the interaction resulted makes the next OnUpdate
                // run ProcessUpdate, then PostUpdate, and complete.
                shouldProcessUpdate = true;
                isInteractionResulted = true;

                // Manually add instant action invoke event
                AddEventActionInvoke(simManager);
            }
            else
            {
                // Non-Special actions wait for InsertInteractionResult, and OnUpdate stays Busy
                // until a final result arrives.
                TriggerInteraction(simManager);
            }

            base.OnInvoke(simManager);
        }

        public override SimEventState OnUpdate(BlackSimManager simManager)
        {
            if (shouldProcessUpdate)
            {
                ProcessUpdate(simManager, lastResultType);
                // The counter increments after the hook, so ProcessUpdate sees the number of
                // earlier runs: 0 on its first call.
                ProcessCount += 1;
            }

            if(isInteractionResulted)
            {
                // PostUpdate runs on the same call that completes, after any final ProcessUpdate.
                PostUpdate(simManager);
                return SimEventState.Complete;
            }
            else
            {
                // Do not allow behaviors/reactions to preempt player choices
                simManager.ActiveState.InterruptEvents();
                return SimEventState.Busy;
            }            
        }

        // Start listening for player inputs
        protected void TriggerInteraction(BlackSimManager simManager)
        {
            SimPlayerAgent simSelf = simManager.GetAgentByID(instance.selfId);
            SimPlayerAgent simTarget = simManager.GetAgentByID(instance.selfTargetId);
            // The event's data argument is 0 here, and the behaviour id travels in iData instead.
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.InteractionInvoke, simSelf, simTarget, 0);
            SimPlayerChallenger pc = simManager.GetPlayerChallengerByAgentId(simSelf.GetObjectId());
            // iData layout is [behaviour id, 1 if auto-resulted else 0, 1 if the agent's
            // challenger is a remote player else 0]. Readers must use this order.
            simEvent.iData = new int[] { this.id, IsAutoResult(simManager) == true ? 1 : 0, pc.controlType == ControlType.RemotePlayer ? 1 : 0 };
            simManager.AddSimEvent(simEvent);
        }

        // Perform the interaction result deposited by the player or ai
        public void InsertInteractionResult(BlackSimManager simManager, int interactionResult, bool isEnd = true)
        {
            // The raw result is stored first. An INVALID final result skips processing but still
            // marks the interaction resulted and sends INVALID in the result event.
            lastResultType = (InteractionResultType)interactionResult;
            SimPlayerAgent simSelf = simManager.GetAgentByID(instance.selfId);

            // AI for friendly agents is resulted by simulation instead of by network
            if (isEnd == false || (isEnd == true && lastResultType != InteractionResultType.INVALID)) // prevent infinite recursion
            {
                // Non-final results are always processed, and a final result is processed unless
                // it is INVALID.
                shouldProcessUpdate = true;
                if (IsAutoResult(simManager) == true)
                {
                    // For auto-resulted agents the supplied value is discarded and replaced by a
                    // roll from the agent's autoplay chance table.
                    lastResultType = RollResult(simManager);
                }

                if(lastResultType != InteractionResultType.INVALID && simSelf.HasCondition(ConditionType.GrazeBonusForGoodResults, false) == true)
                {
                    // The condition upgrades any non-INVALID result, rolled or supplied, to
                    // PERFECT before the modifier is computed.
                    lastResultType = InteractionResultType.PERFECT;
                }
                resultModifier = SimBaseStatUtils.GetModifierForResult(lastResultType);
            }
            else
            {
                shouldProcessUpdate = false;
            }

            // A non-final result leaves the interaction open, so OnUpdate keeps returning Busy
            // while still processing.
            isInteractionResulted = isEnd;

            if (isEnd)
            {
                SendResultEvent(simManager, lastResultType);
            }
        }

        protected virtual void ProcessUpdate(BlackSimManager simManager, InteractionResultType resultType)
        {
        }

        protected virtual void PostUpdate(BlackSimManager simManager)
        {
        }

        protected void SendResultEvent(BlackSimManager simManager, InteractionResultType result)
        {
            // Looks up plain SimObjects rather than agents. iData holds only the integer result.
            SimObject simSelf = simManager.GetObjectByID(instance.selfId);
            SimObject simTarget = simManager.GetObjectByID(instance.selfTargetId);
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.InteractionResulted, simSelf, simTarget, this.id);
            simEvent.iData = new int[] { (int)result };
            simManager.AddSimEvent(simEvent);
        }

        protected bool IsAutoResult(BlackSimManager simManager)
        {
            SimPlayerChallenger simChallenger = simManager.GetPlayerChallengerByAgentId(instance.selfId);
            SimPlayerAgent simSelf = simManager.GetAgentByID(instance.selfId);
            // Any one of three conditions forces a simulated result: AI control, the agent being
            // taunted, or isForcedResolving.
            return simChallenger.controlType == ControlType.AI || simSelf.IsTaunted(simManager) == true || isForcedResolving == true;
        }

        private InteractionResultType RollResult(BlackSimManager simManager)
        {
            // Chance tables come from the source agent. Only the Primary and Secondary categories
            // roll, and every other category yields GOOD.
            SimPlayerAgent simSelf = GetSourceAgent(simManager);
            switch (actionCategory)
            {
                case SimActionCategory.Primary:
                    return RollChances(simManager, simSelf.autoplayInteractionChances);
                case SimActionCategory.Secondary:
                    return RollChances(simManager, simSelf.autoplayEnergyInteractionChances);
                default:
                    return InteractionResultType.GOOD;
            }
        }

        private InteractionResultType RollChances(BlackSimManager simManager, int[] interactionChancesList)
        {
            // Weighted pick: with weights {10, 30, 60} the total is 100. A roll of 35 is not below
            // the first running sum 10 but is below 40, so index 1 is returned. Array position i
            // is cast to InteractionResultType, so table order must follow the enum's values.
            int maxValue = 0;
            for (int i = 0; i < interactionChancesList.Length; i++)
            {
                maxValue += interactionChancesList[i];
            }
            int rollValue = simManager.Rng.Next(0, maxValue);
            maxValue = 0;
            for (int i = 0; i < interactionChancesList.Length; i++)
            {
                maxValue += interactionChancesList[i];
                if(rollValue < maxValue)
                {
                    return (InteractionResultType)i;
                }
            }
            // Reached only if no running sum exceeds the roll, and then defaults to GOOD.
            return InteractionResultType.GOOD;
        }
    }
}
