/*
 * Holds one player agent's running actions and status effects, and moves each effect through a
 * pending stage into an active list kept in priority order. New effects enter the pending list
 * through AddEffect, AddEffectByRuleType or AddPassive, where status rules decide whether they
 * replace, stack with or are blocked by matching effects. ProcessPendingEffects then initialises
 * and invokes them, moves the accepted ones to the active list and sorts it. UpdateEffects and
 * UpdateActions each advance one item per call over a shared enumerator index, so callers reset
 * the enumerator first and then call repeatedly until told to stop. The component also records
 * effect ids removed this turn and per-turn use of augments and once-per-turn effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.x.tinyjson;
using GARLETOR;

namespace Lornetro
{
    // Collection of action and effect behaviours
    // Lives on a player agent
    public partial class SimBehaviourComponent
    {
        /// <summary>
        /// Owner of this component; its id, faction, visibility and conditions drive
        /// initialisation, expiry and duration rules below.
        /// </summary>
        [Exclude]
        private SimPlayerAgent playerAgent;
        /// <summary>
        /// Action that InvokeAction initialises and registers; the cloning constructor repoints it
        /// at the clone's own copy.
        /// </summary>
        public SimActionBehaviour currentAction;

        // The active lists are enumerators that allow processing of a list while it is being modified by those items being processed.
        // Items with smaller indices can be added and removed from the enumerator while there is a current item being processed.
        private SimBehaviourEnumerator<SimActionBehaviour> activeActions;
        private SimBehaviourEnumerator<SimEffectBehaviour> pendingEffects; // effects added but not initialised yet
        private SimBehaviourEnumerator<SimEffectBehaviour> activeEffects; // effects currently running

        /// <summary>
        /// Ids of effects taken out by RemoveEffect and both RemoveEffectsByCategory overloads; an
        /// id appears once per removed instance, so duplicates are possible.
        /// </summary>
        [Exclude]
        public IList<int> EffectIdsRemovedThisTurn { get; private set; }

        /// <summary>
        /// Keyed by target agent id, each list holding the augment ids already applied to that
        /// target this turn.
        /// </summary>
        private IDictionary<int, IList<int>> _augmentsAppliedToAgentAppliedThisTurn
            = new Dictionary<int, IList<int>>(4);
        /// <summary>
        /// Ids passed to UseSingleTargetEffect since the last ResetSingleTargetEffectUsage.
        /// </summary>
        private IList<int> _effectsUsedOncePerTurn = new List<int>(3);

        /// <summary>
        /// Builds an empty component for a fresh agent; the augment and once-per-turn stores are
        /// set by their field initialisers.
        /// </summary>
        public SimBehaviourComponent(SimPlayerAgent pa)
        {
            this.playerAgent = pa;
            activeActions = new SimBehaviourEnumerator<SimActionBehaviour>();
            pendingEffects = new SimBehaviourEnumerator<SimEffectBehaviour>();
            activeEffects = new SimBehaviourEnumerator<SimEffectBehaviour>();
            EffectIdsRemovedThisTurn = new List<int>();
        }

        /// <summary>
        /// Copy constructor used by Clone to give a cloned simulation its own lists, so changes on
        /// either side do not reach the other.
        /// </summary>
        public SimBehaviourComponent(SimState simState, SimPlayerAgent pa, SimBehaviourComponent source)
        {
            this.playerAgent = pa;
            // The position of currentAction is read from the source before cloning so the clone
            // can select the entry at the same index; -1 means no current action or one not in the
            // list.
            int actionIndex = source.activeActions.FindBehaviour(source.currentAction);
            activeActions = source.activeActions.Clone();
            // Each target's augment list is copied into a new list, so clearing usage in the clone
            // leaves the source untouched.
            foreach(var key in source._augmentsAppliedToAgentAppliedThisTurn.Keys)
            {
                _augmentsAppliedToAgentAppliedThisTurn[key] = new List<int>(source._augmentsAppliedToAgentAppliedThisTurn[key]);
            }

            _effectsUsedOncePerTurn = new List<int>(source._effectsUsedOncePerTurn);

            // With no match currentAction stays null in the clone.
            if (actionIndex != -1)
            {
                currentAction = activeActions[actionIndex];
            }

            pendingEffects = source.pendingEffects.Clone();
            activeEffects = source.activeEffects.Clone();

            // Copied element by element into a list presized to the source count.
            EffectIdsRemovedThisTurn = new List<int>(source.EffectIdsRemovedThisTurn.Count);
            for (int i = 0; i < source.EffectIdsRemovedThisTurn.Count; ++i)
            {
                EffectIdsRemovedThisTurn.Add(source.EffectIdsRemovedThisTurn[i]);
            }
        }

        /// <summary>
        /// Returns a new component bound to the given agent, built by the copy constructor.
        /// </summary>
        public SimBehaviourComponent Clone(SimState simState, SimPlayerAgent pa)
        {
            return new SimBehaviourComponent(simState, pa, this);
        }

        /// <summary>
        /// Gets effect stack count per effect type. Helper for stack counting which is often associated with a single pss agent.
        /// </summary>
        public int GetEffectStackCount(Type effectType)
        {
            // Counts only effects whose runtime type equals effectType exactly; subclasses are not
            // counted, unlike GetActiveEffectsByType. Only active effects are examined, not
            // pending ones.
            int stacksFound = 0;
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                if (activeEffects[i].GetType() == effectType)
                {
                    stacksFound++;
                }
            }
            return stacksFound;
        }

        /// <summary>
        /// Uses an "as" cast, so effects of subclasses of T are included as well; the result is a
        /// new list in active (priority) order.
        /// </summary>
        public List<T> GetActiveEffectsByType<T>() where T : SimEffectBehaviour
        {
            List<T> result = new List<T>();
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                T convert = activeEffects[i] as T;
                if (convert != null)
                {
                    result.Add(convert);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns on the first active effect assignable to T; pending effects are not checked.
        /// </summary>
        public bool HasActiveEffectsOfType<T>() where T : SimEffectBehaviour
        {
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                if (activeEffects[i] is T)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects ids in active order, skipping null entries; the same id appears once per
        /// stacked instance.
        /// </summary>
        public List<int> GetActiveEffectIds()
        {
            List<int> activeEffectIds = new List<int>();

            for (int i = 0; i < activeEffects.Count; ++i)
            {
                SimEffectBehaviour effect = activeEffects[i];
                if (effect != null)
                {
                    activeEffectIds.Add(effect.id);
                }
            }

            return activeEffectIds;
        }

        /// <summary>
        /// Searches only the pending list and returns the first entry with the id, or null when
        /// none is pending.
        /// </summary>
        public SimEffectBehaviour GetUninitializedEffect(int newEffectId)
        {
            for (int i = 0; i < pendingEffects.Count; ++i)
            {
                if (pendingEffects[i].id == newEffectId)
                {
                    return pendingEffects[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Hands back the active effects collection itself as a List, so caller changes act on the
        /// component's own state.
        /// </summary>
        public List<SimEffectBehaviour> GetActiveEffects()
        {
            return activeEffects;
        }

        public IEnumerable<SimEffectBehaviour> GetActiveEffectsEnumerable()
        {
            return activeEffects;
        }

        public IEnumerable<SimEffectBehaviour> GetPendingEffectsEnumerable()
        {
            return pendingEffects;
        }

        /// <summary>
        /// Short-circuits on the first active effect the filter accepts; an empty list yields
        /// false.
        /// </summary>
        public bool HasActiveEffectWithParams(Func<SimEffectBehaviour, bool> filter)
        {
            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (filter(activeEffects[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives each active effect, in priority order, a chance to react to the event and adjust
        /// adjustAmount and dmgMagnitude by reference. The first effect returning StopProcessing
        /// ends the loop and makes the result false. Example: with three effects where the second
        /// returns StopProcessing, the third is never called and the event is reported as blocked.
        /// </summary>
        public bool TriggerActiveEffects(BlackSimManager simManager, string triggerType, SimPlayerAgent source, SimPlayerAgent target, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustAmount, ref String dmgMagnitude, string extraParam = "")
        {
            bool activateEvent = true;

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimEventTriggerResults triggerResult = activeEffects[i].OnEventTrigger(simManager, triggerType, source, target, effectVar, originalValue, ref adjustAmount, ref dmgMagnitude, extraParam);

                // make sure no activeEffects OnEventTrigger returns StopProcessing in order to return true.
                activateEvent &= !(triggerResult == SimEventTriggerResults.StopProcessing);

                // break if we already find one StopProcessing
                if (!activateEvent)
                    break;
            }

            return activateEvent;
        }

        /// <summary>
        /// Calls OnChallengerTurnEnd on every active effect, in priority order.
        /// </summary>
        public void TriggerEffectsOnTurnEnd(BlackSimManager simManager)
        {
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                activeEffects[i].OnChallengerTurnEnd(simManager);
            }
        }

        /// <summary>
        /// Calls OnAgentTurnEnd on every active effect, in priority order.
        /// </summary>
        public void TriggerEffectsOnAgentTurnEnd(BlackSimManager simManager)
        {
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                activeEffects[i].OnAgentTurnEnd(simManager);
            }
        }

        /// <summary>
        /// True while effects are queued but not yet moved to the active list by
        /// ProcessPendingEffects.
        /// </summary>
        public bool HasNewEffects()
        {
            return pendingEffects.Count > 0;
        }

        public List<SimEffectBehaviour> GetUninitializedEffects()
        {
            return pendingEffects;
        }

        /// <summary>
        /// Queues an existing passive when it is not already active by id and its importance level
        /// is at least passiveLevelAllowed. Example: with passiveLevelAllowed 1, a passive of level
        /// 0 is ignored and one of level 1 or 2 is queued. The duplicate check looks only at active
        /// effects, not the pending list.
        /// </summary>
        public void AddPassive(BlackSimManager bSimManager, SimPassiveBehaviour passiveEffectBehaviour, int passiveLevelAllowed)
        {
            if (passiveEffectBehaviour != null && !HasPassive(passiveEffectBehaviour)
                && passiveEffectBehaviour.passiveImportanceLevel >= passiveLevelAllowed)
            {
                pendingEffects.Add(passiveEffectBehaviour);
            }
        }

        /// <summary>
        /// Creates the passive through the sim manager for this agent's battle line; a result that
        /// is not a SimPassiveBehaviour becomes null and is ignored.
        /// </summary>
        public void AddPassive(BlackSimManager bSimManager, int passiveId, int passiveLevelAllowed, int sourceId)
        {
            SimPassiveBehaviour passiveEffectBehaviour = bSimManager.CreateEffectBehaviour(passiveId, playerAgent.BattleLineId) as SimPassiveBehaviour;
            
            if(passiveEffectBehaviour != null && !HasPassive(passiveEffectBehaviour)
                && passiveEffectBehaviour.passiveImportanceLevel >= passiveLevelAllowed)
            {
                // Self and source ids are both set to sourceId, and only for a passive that passed
                // the checks.
                passiveEffectBehaviour.instance.selfId = sourceId;
                passiveEffectBehaviour.instance.sourceId = sourceId;
                pendingEffects.Add(passiveEffectBehaviour);
            }
        }

        /// <summary>
        /// Matches by id against active effects only; a null argument returns false.
        /// </summary>
        public bool HasPassive(SimEffectBehaviour passiveEffect)
        {
            if (passiveEffect == null)
            {
                return false;
            }

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimEffectBehaviour effectBehaviour = activeEffects[i];
                if (effectBehaviour != null && effectBehaviour.id == passiveEffect.id)
                {
                    return true;
                }
            }
            return false;
        }

        // called when an action behaviour sends an effect event
        public void AddEffect(BlackSimManager bSimManager, SimEffectBehaviour effectBehaviour, int sourceId, int sourceTargetId, SimEffectVariables parameters)
        {
            // Stamps caster and target ids and the caster's animation trigger onto the effect;
            // GetAgentByID(sourceId) must return an agent here, since its trigger id is read
            // directly.
            effectBehaviour.instance.sourceTargetId = sourceTargetId;
            effectBehaviour.instance.sourceId = sourceId;
            effectBehaviour.instance.sourceAnimationTriggerId = bSimManager.GetAgentByID(sourceId).animationTriggerId;
            effectBehaviour.activationDuration = parameters.effectDuration;
            effectBehaviour.parameters = parameters;

            // Overrides run before the duration test below, so parameters changed here are the
            // ones checked.
            ApplyOverrides(bSimManager, effectBehaviour, sourceTargetId, parameters);

            // A zero-duration effect goes straight into the pending list and skips the status rule
            // handling, so it never replaces or is blocked by matching effects.
            if (effectBehaviour.parameters.effectDuration == 0)
            {
                pendingEffects.Add(effectBehaviour);
            }
            else
            {
                AddEffectByRuleType(bSimManager, effectBehaviour);
            }
        }

        /// <summary>
        /// Adjusts a new effect from its event parameters: animation source, priority, expiry type,
        /// status rule type and trigger time.
        /// </summary>
        private void ApplyOverrides(BlackSimManager bSimManager, SimEffectBehaviour effectBehaviour, int sourceTargetId, SimEffectVariables parameters)
        {
            // Force switch on current behaviour's sourceAnimationTriggerId according to rule,
            // for the scenario where it has to always follow the actual caster, i.e. retaliation scenario
            if (parameters.IsFromReflect)
            {
                // For a reflected effect the animation trigger comes from the original target
                // instead of the caster set in AddEffect.
                effectBehaviour.instance.sourceAnimationTriggerId = bSimManager.GetAgentByID(sourceTargetId).animationTriggerId;
            }

            // if behaviour parent(action or effect) is higher priority than current effect, then force override the current
            // effect's priority. This is to cover the scenario where triggered effect needs to be relooked according
            // to the status of the caller.
            if (parameters.parentBehaviourPriority > effectBehaviour.effectPriority)
            {
                // Priority can only be raised here. Example: parent priority 5 over effect
                // priority 3 gives 5; parent priority 2 leaves it at 3.
                effectBehaviour.effectPriority = parameters.parentBehaviourPriority;
            }

            // Override effect's ExpireType if user specify the other expiry besides the default one, the highest priority
            if (parameters.ExpiryTypeOverride != NoType)
            {
                effectBehaviour.expireType = parameters.ExpiryTypeOverride;
            }

            // Override status rule type if it is specified and not empty
            if (!String.IsNullOrEmpty(parameters.statusRuleTypeOverride) && parameters.statusRuleTypeOverride != NoType)
            {
                effectBehaviour.statusRuleType = parameters.statusRuleTypeOverride;
            }

            // Override trigger time if user specify the other trigger time besides the default one
            if (parameters.TriggerTimeOverride != NoType)
            {
                // Trigger time applies only to effects of the trigger-by type; other effects
                // ignore the override.
                SimEffectTriggerByBehaviour seb = effectBehaviour as SimEffectTriggerByBehaviour;
                if (seb != null)
                {
                    seb.triggerTime = parameters.TriggerTimeOverride;
                }
            }
        }

        /// <summary>
        /// Decides by the effect's status rule type how a new effect relates to ones with the same
        /// id. Unlisted types remove every active and pending instance of the id and queue the new
        /// one; Wild always queues, allowing stacks; Normal notifies matching effects, clears the
        /// id and queues; Exclusive queues only when nothing matching is pending or active.
        /// </summary>
        public void AddEffectByRuleType(BlackSimManager bSimManager, SimEffectBehaviour seb)
        {
            // Repeats the expiry override because this method is public and can be called without
            // going through AddEffect.
            if (seb.parameters != null && seb.parameters.ExpiryTypeOverride != NoType)
            {
                seb.expireType = seb.parameters.ExpiryTypeOverride;
            }

            switch (seb.statusRuleType)
            {
                default:
                    RemoveAllEffectsWithId(bSimManager, seb.id);
                    // RemoveAllEffectsWithId has already cleared pending entries with this id
                    // before this check.
                    if (CanBeQueued(bSimManager, seb))
                    {
                        pendingEffects.Add(seb);
                    }
                    break;
                case WildStatusRuleType:
                    pendingEffects.Add(seb);
                    break;
                case NormalStatusRuleType:
                    // Matches here need the same id and category, but a match triggers removal of
                    // every instance with the id in any category, active and pending.
                    if (OverridePreviousNewOrActiveEffect(bSimManager, seb))
                    {
                        RemoveAllEffectsWithId(bSimManager, seb.id);
                    }
                    pendingEffects.Add(seb);
                    break;
                case ExclusiveStatusRuleType:
                    // CanBeQueued runs first, so OverridePreviousNewOrActiveEffect runs only when
                    // nothing matches in pending; it then notifies active matches through
                    // OnOverrideByNewEffect and any match blocks the new effect.
                    if (CanBeQueued(bSimManager, seb) && !OverridePreviousNewOrActiveEffect(bSimManager, seb))
                    {
                        pendingEffects.Add(seb);
                    }
                    break;
            }
        }

        /// <summary>
        /// True unless a pending effect has the same id and category; the loop does not exit early,
        /// so the answer reflects all pending entries.
        /// </summary>
        private bool CanBeQueued(BlackSimManager bSimManager, SimEffectBehaviour seb)
        {
            bool isNewEffect = true;
            for (int i = 0; i < pendingEffects.Count; ++i)
            {
                if (pendingEffects[i].id == seb.id && pendingEffects[i].effectCategory == seb.effectCategory)
                {
                    isNewEffect = false;
                }
            }
            return isNewEffect;
        }

        /// <summary>
        /// Calls OnOverrideByNewEffect on every active and then every pending effect with the same
        /// id and category, and reports whether at least one was found. Callers use the result to
        /// decide whether to clear or block.
        /// </summary>
        private bool OverridePreviousNewOrActiveEffect(BlackSimManager bSimManager, SimEffectBehaviour seb)
        {
            bool overrided = false;
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                SimEffectBehaviour activeeffect = activeEffects[i];
                if (seb.id == activeeffect.id && seb.effectCategory == activeeffect.effectCategory)
                {
                    activeeffect.OnOverrideByNewEffect(bSimManager, seb, playerAgent);
                    overrided = true;
                }
            }

            for (int i = 0; i < pendingEffects.Count; ++i)
            {
                SimEffectBehaviour activeeffect = pendingEffects[i];
                if (seb.id == activeeffect.id && seb.effectCategory == activeeffect.effectCategory)
                {
                    activeeffect.OnOverrideByNewEffect(bSimManager, seb, playerAgent);
                    overrided = true;
                }
            }

            return overrided;
        }

        // Returns true if the provided action is currently active
        public bool HasAction(int id)
        {
            // Compares ids against active actions only, stopping at the first match.
            for (int i = 0; i < activeActions.Count; ++i)
            {
                if (activeActions[i].id == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the exact runtime type of an active action; subclasses do not count.
        /// </summary>
        public bool HasAction(Type actionType)
        {
            for (int i = 0; i < activeActions.Count; ++i)
            {
                if (activeActions[i].GetType() == actionType)
                {
                    return true;
                }
            }
            return false;
        }

        // Returns true if the provided effect is currently running, or in processign queue.
        public bool HasEffect(int id, bool includePendingEffects = false)
        {
            // Active effects are checked first; the pending list is searched only when
            // includePendingEffects is true.
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                if (activeEffects[i].id == id)
                {
                    return true;
                }
            }

            if (includePendingEffects)
            {
                for (int i = 0; i < pendingEffects.Count; ++i)
                {
                    if (pendingEffects[i].id == id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Exact runtime type comparison, so a subclass of effectType is not reported.
        /// </summary>
        public bool HasEffect(Type effectType, bool includePendingEffects = false)
        {
            for (int i = 0; i < activeEffects.Count; ++i)
            {
                if (activeEffects[i].GetType() == effectType)
                {
                    return true;
                }
            }

            if (includePendingEffects)
            {
                for (int i = 0; i < pendingEffects.Count; ++i)
                {
                    if (pendingEffects[i].GetType() == effectType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Returns true if the provided effect is currently running, or in processign queue.
        public bool HasEffect(Predicate<SimEffectBehaviour> condition, bool includePendingEffects = false)
        {
            // Pending effects are searched only when the predicate found nothing active and
            // includePendingEffects is set.
            bool hasEffect = activeEffects.Exists(condition);
            if (!hasEffect && includePendingEffects)
            {
                hasEffect = pendingEffects.Exists(condition);
            }

            return hasEffect;
        }

        /// <summary>
        /// Counts active instances with the id, which is the stack size for effects that allow
        /// stacking; pending ones are not counted.
        /// </summary>
        public int CountEffect(int effectId)
        {
            int instanceCount = 0;

            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (activeEffects[i].id == effectId)
                {
                    instanceCount++;
                }
            }

            return instanceCount;
        }

        /// <summary>
        /// An effect counts as damage over time only when its isDOT flag is set and its category is
        /// the HP damage category.
        /// </summary>
        public bool CheckEffectIsDOT(SimEffectBehaviour seb)
        {
            return seb.isDOT && CheckEffectCategory(seb, SimEffectBehaviour.Category_DamageHP);
        }

        /// <summary>
        /// Category_AllEffects acts as a wildcard that matches any effect; any other value must
        /// equal the effect's category exactly.
        /// </summary>
        public bool CheckEffectCategory(SimEffectBehaviour seb, string efcCat)
        {
            return efcCat == SimEffectBehaviour.Category_AllEffects ? true : seb.effectCategory == efcCat;
        }

        /// <summary>
        /// Builds a new enumerator holding every entry except those that are the same reference as
        /// effect; the input is left unchanged.
        /// </summary>
        private SimBehaviourEnumerator<SimEffectBehaviour> GetRemainingEffectBehaviours(SimBehaviourEnumerator<SimEffectBehaviour> effectBehaviours, SimEffectBehaviour effect)
        {
            SimBehaviourEnumerator<SimEffectBehaviour> remainingEffectBehaviours = new SimBehaviourEnumerator<SimEffectBehaviour>();
            for (int i = 0; i < effectBehaviours.Count; i++)
            {
                if (effect != effectBehaviours[i])
                {
                    remainingEffectBehaviours.Add(effectBehaviours[i]);
                }
            }
            return remainingEffectBehaviours;
        }

        /// <summary>
        /// Moves pending effects into the active list. Without an owner or opponent the queue is
        /// emptied and nothing is applied. Each pending effect with a living caster is initialised
        /// against the owner and opponent, and only those that ShouldAddToActiveEffects accepts are
        /// extended, invoked and added. The active list is then sorted by priority and the pending
        /// list cleared, so skipped and rejected effects are dropped. Always returns true.
        /// </summary>
        public bool ProcessPendingEffects(BlackSimManager simManager, SimPlayerAgent opponentAgent)
        {
            if (playerAgent == null)
            {
                pendingEffects.Clear();
                return true;
            }
            
            if (opponentAgent == null)
            {
                pendingEffects.Clear();
                return true;
            }

            // Count is re-read on each pass, so any effect appended to the pending list during
            // this loop is also handled before the final Clear.
            for (int i = 0; i < pendingEffects.Count; i++)
            {
                SimEffectBehaviour effectBehaviour = pendingEffects[i];
                SimPlayerAgent sourceAgent = simManager.GetAgentByID(effectBehaviour.instance.sourceId);
                
                // If caster of pending effects has been removed
                // Remove the pending effects because they don't have a valid caster
                if (sourceAgent == null)
                {
                    continue;
                }

                // Initialize must come first, because ShouldAddToActiveEffects and the duration
                // checks read the state it sets up.
                effectBehaviour.Initialize(simManager, playerAgent.GetObjectId(), opponentAgent.GetObjectId());

                //Check this early incase this affects duration
                bool shouldAddToActiveEffects = effectBehaviour.ShouldAddToActiveEffects(simManager);
                
                if (shouldAddToActiveEffects)
                {
                    // Duration adjustments happen before the invoke calls, so they see the
                    // adjusted duration.
                    CheckDurationExtensionCondition(effectBehaviour); // It is probably better to do it before calling OnInvoke on the effect.

                    // SendInvokeEvent runs for every accepted effect, visible or not; only
                    // OnInvoke depends on visibility.
                    effectBehaviour.SendInvokeEvent(simManager);
                    // Call OnInvoke only for visible behaviours, otherwise will cause trigger animations that should not exist.
                    if (playerAgent.isVisible && opponentAgent.isVisible)
                    {
                        effectBehaviour.OnInvoke(simManager);
                    }

                    // Appended unsorted here; the sort after the loop puts it in priority order.
                    activeEffects.Add(effectBehaviour);
                }
            }


            // Added in caninsert sorting (better than unstable qsort)
            SimUtils.InsertionSort(activeEffects, SimEffectBehaviour.Compare); // Sort based on priority

            // Dropping the queue here discards effects skipped for a missing caster or rejected by
            // ShouldAddToActiveEffects.
            pendingEffects.Clear();
            return true;
        }

        /// <summary>
        /// Applies the owner's conditions to the duration of an incoming damage or debuff effect,
        /// one turn up or down per condition. Example: an incoming damage effect of 3 turns on an
        /// agent with both the extension condition and the cancellation debuff ends at 3; with only
        /// the extension it becomes 4.
        /// </summary>
        private void CheckDurationExtensionCondition(SimEffectBehaviour effect)
        {
            // No need to check if effect is invalid.
            if (effect.activationDuration <= 0)
            {
                return;
            }

            // Duration extension condition.
            if (effect.effectCategory == SimEffectBehaviour.Category_IncomingDamage)
            {
                if (playerAgent.HasCondition(ConditionExtensionStatus))
                {
                    effect.activationDuration++;
                }

                if (playerAgent.HasConditionDebuff(ConditionCancellationDebuffStatus))
                {
                    effect.activationDuration--;
                }
            }

            if (effect.effectCategory == SimEffectBehaviour.Category_Debuff)
            {
                if (playerAgent.HasConditionDebuff(ConditionCompoundingDebuffStatus))
                {
                    effect.activationDuration++;
                }

                if (playerAgent.HasCondition(ConditionReductionStatus))
                {
                    effect.activationDuration--;
                }
            }
        }

        /// <summary>
        /// Scans all active status buffs and keeps the last whose buffStatus matches, so with
        /// several matches the one latest in priority order wins; null when none match.
        /// </summary>
        public SimApplyStatusBuffBehaviour GetConditionStatus(string buffType)
        {
            SimApplyStatusBuffBehaviour result = null;

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimApplyStatusBuffBehaviour seb = activeEffects[i] as SimApplyStatusBuffBehaviour;
                if (seb != null && seb.buffStatus == buffType)
                {
                    result = seb;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike GetConditionStatus, returns the first match, checking active effects before the
        /// optional pending ones; null when none match.
        /// </summary>
        public SimApplyExtendedImmunityBuffBehaviour GetExtendedImmunityConditionStatus(string buffType, bool checkPendingEffects)
        {
            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimApplyExtendedImmunityBuffBehaviour seb = activeEffects[i] as SimApplyExtendedImmunityBuffBehaviour;
                if (seb != null && seb.buffStatus == buffType)
                {
                    return seb;
                }
            }

            if(checkPendingEffects)
            {
                for (int i = 0; i < pendingEffects.Count; i++)
                {
                    SimApplyExtendedImmunityBuffBehaviour seb = pendingEffects[i] as SimApplyExtendedImmunityBuffBehaviour;
                    if (seb != null && seb.buffStatus == buffType)
                    {
                        return seb;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same rule as GetConditionStatus for debuffs: the last active match in priority order, or
        /// null.
        /// </summary>
        public SimApplyStatusDebuffBehaviour GetConditionStatusDebuff(string debuffType)
        {
            SimApplyStatusDebuffBehaviour result = null;

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimApplyStatusDebuffBehaviour seb = activeEffects[i] as SimApplyStatusDebuffBehaviour;
                if (seb != null && seb.debuffStatus == debuffType)
                {
                    result = seb;
                }
            }

            return result;
        }

        /// <summary>
        /// Processes only the effect at the enumerator's current position, then advances. Returns
        /// false when the owner is dead or the enumeration is finished, which callers use to stop
        /// looping; call ResetActiveEffectEnumerator before the first call. An effect whose expire
        /// type is not in updateType is skipped but the index still moves on.
        /// </summary>
        public bool UpdateEffects(BlackSimManager bSimManager, string[] updateType, FactionType updateFaction, bool isVisible)
        {
            SimEffectBehaviour seb = activeEffects.Current;
            if (playerAgent.isDead || seb == null)
            {
                return false;
            }

            bool validUpdateType = false;
            for (int i = 0; i < updateType.Length; ++i)
            {
                if (updateType[i] == seb.expireType)
                {
                    validUpdateType = true;
                    break;
                }
            }

            if (validUpdateType)
            {
                FactionType currentActorFaction = playerAgent.faction;
                // The caster is looked up by id and its faction read directly, so the caster agent
                // must still be found by the sim manager.
                FactionType sourceActorFaction = bSimManager.GetAgentByID(seb.instance.sourceId).faction;

                // Negate 1 from the condition duration
                if (seb.expireType == ConditionExpireType && seb.fromCaster)
                {
                    // Done only once per effect: fromCaster is cleared, so later updates leave the
                    // duration alone.
                    seb.activationDuration++;
                    seb.fromCaster = false;
                }

                // Process condition
                if (seb.expireType == NoExpireType || seb.expireType == ConditionExpireType || ((seb.expireType == TurnAllyExpireType && sourceActorFaction == updateFaction) || (seb.expireType == TurnEnemyExpireType && currentActorFaction == updateFaction)))
                {
                    // Process effect invocation using battle engine updatesimulation if effect agent is visible for now.
                    if (isVisible)
                    {
                        // The returned state is not used; OnUpdate is called for its effect on the
                        // behaviour.
                        SimEventState simState = seb.OnUpdate(bSimManager);
                    }
                    // We don't have to process effect locally(ie. without using battle engine updatesimulation)
                    // if agent is invisible, because on invocation, it will not play any effect.
                    else
                    {
                        // The invisible path lowers the duration by exactly one turn and refreshes
                        // instead of calling OnUpdate.
                        seb.ReduceDuration(1);
                        seb.OnRefresh(bSimManager, true);
                    }
                }
            }

            // Advancing here, after processing, means the next call handles the following effect
            // even if this one changed the list.
            activeEffects.MoveNext();

            return true;
        }

        /// <summary>
        /// Linear search for an entry with the id in the given list.
        /// </summary>
        private bool EffectsContainsId(SimBehaviourEnumerator<SimEffectBehaviour> effects, int id)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].id == id)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Empties the active list; every effect gets either its expire handling or, when
        /// triggerExpire is false, a refresh and cleanup without the expire path. Pending effects
        /// are untouched.
        /// </summary>
        public void ForceExpireEffects(BlackSimManager simManager, bool triggerExpire = true)
        {
            activeEffects.RemoveAll(delegate (SimEffectBehaviour effect)
            {
                if (triggerExpire)
                {
                    effect.OnExpireRefreshIcon(simManager);
                }
                else
                {
                    effect.OnRefresh(simManager, true, true);
                    effect.OnCleanUp(simManager);
                }

                return true;
            });
        }

        /// <summary>
        /// Returns the agent to a starting state: all actions are expired, effects are
        /// force-expired only on request, and the agent's passive is queued again and applied at
        /// once.
        /// </summary>
        public void ResetAgent(BlackSimManager simManager, bool forceExpireEffects = false)
        {
            // Clear all new, initialising and active actions.
            ForceExpireActions(simManager);

            if (forceExpireEffects)
            {
                // Clear all active effect behaviours
                ForceExpireEffects(simManager, false);
            }

            // Reinitialize our passives.
            SimPassiveBehaviour passive = playerAgent.GetPassiveBehaviour(simManager);
            if (passive != null)
            {      
                // The passive is always attributed to the owner itself before it is queued.
                passive.instance.sourceId = playerAgent.GetObjectId();
                SimPlayerChallenger ownerChallenger = simManager.GetOpponentPlayerChallenger();
                // When the opponent challenger reports aggression, only passives of importance 1
                // or more are accepted; otherwise level 0 lets any passive through.
                int passiveLevel = ownerChallenger.CheckPssAggression() ? 1 : 0;
                AddPassive(simManager, passive, passiveLevel);

                var agent = playerAgent.targetManager.GetSelectedEnemy(simManager, ownerChallenger, false);

                // We might soon take damage, so better to process this now.
                ProcessPendingEffects(simManager, agent);
            }
        }

        /// <summary>
        /// Recover health points on any wave completion if activated.
        /// </summary>
        public void RecoverHealth()
        {
            // Heals by a percentage of max HP using integer arithmetic that truncates. Example:
            // maxHP 333 at 10% gives 3330 / 100 = 33 points added to current HP. Nothing happens
            // when the percentage is 0 or negative.
            if (GlobalVars.HealthRecoveryPercentPerWave > 0)
            {
                int healPoint = playerAgent.maxHP * GlobalVars.HealthRecoveryPercentPerWave / 100;
                playerAgent.AdjustRawHealthPoint(playerAgent.CurrentHealthPoints + healPoint);
            }
        }

        /// <summary>
        /// Rewinds the shared index that UpdateEffects advances; needed before each pass of update
        /// calls.
        /// </summary>
        public void ResetActiveEffectEnumerator()
        {
            activeEffects.ResetIndex();
        }

        /// <summary>
        /// Appends without sorting or rule checks, so priority order holds only if the caller adds
        /// in order.
        /// </summary>
        public void AddActiveEffect(SimEffectBehaviour effect)
        {
            activeEffects.Add(effect);
        }

        public void RemoveActiveEffect(SimEffectBehaviour effect)
        {
            activeEffects.Remove(effect);
        }

        /// <summary>
        /// Removes active effects that have expired, or whose caster is gone or dead when they are
        /// marked removeOnCasterDeath. Matches are gathered first and removed in a second loop so
        /// the active list is not changed while being scanned.
        /// </summary>
        public void RemoveExpiredEffects(BlackSimManager simManager)
        {
            List<SimEffectBehaviour> expiredEffects = new List<SimEffectBehaviour>();

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimEffectBehaviour effect = activeEffects[i];
                if (effect.HasExpired()) {
                    expiredEffects.Add(effect);
                    continue;
                }

                if (effect.removeOnCasterDeath) {
                    SimPlayerAgent caster = simManager.GetAgentByID(effect.instance.sourceId);
                    if (caster == null || caster.isDead) {
                        expiredEffects.Add(effect);
                        continue;
                    }
                }
            }

            for (int i = 0; i < expiredEffects.Count; ++i)
            {
                if (expiredEffects[i] != null)
                {
                    // Visible owners get the expire handling; invisible ones get cleanup and a
                    // refresh instead.
                    if (playerAgent.isVisible)
                    {
                        expiredEffects[i].OnExpireRefreshIcon(simManager);
                    }
                    else
                    {
                        expiredEffects[i].OnCleanUp(simManager);
                        expiredEffects[i].OnRefresh(simManager, true, true);
                    }
                    activeEffects.Remove(expiredEffects[i]);
                }
            }

            expiredEffects.Clear();
        }

        /// <summary>
        /// Fires the expire handling for every active effect and removes it, working from a copy so
        /// removal does not disturb the iteration. Pending effects are then discarded without any
        /// callback.
        /// </summary>
        public void RemoveAllEffects(BlackSimManager simManager)
        {
            List<SimEffectBehaviour> allEffects = new List<SimEffectBehaviour>();

            for (int i = 0; i < activeEffects.Count; i++)
            {
                SimEffectBehaviour effect = activeEffects[i];
                allEffects.Add(effect);
            }


            for (int i = 0; i < allEffects.Count; ++i)
            {
                if (allEffects[i] != null)
                {   
                    allEffects[i].OnExpireRefreshIcon(simManager);
                    activeEffects.Remove(allEffects[i]);
                }
            }

            pendingEffects.Clear();
            allEffects.Clear();
        }

        /// <summary>
        /// Drops queued effects without calling any of their handlers.
        /// </summary>
        public void RemoveAllPendingEffects()
        {
            pendingEffects.Clear();
        }
        
        /// <summary>
        /// Keeps only the pending effects also found in the given set, matched through Contains;
        /// active effects are left alone.
        /// </summary>
        public void LeaveOnlyRemainingEffects(SimBehaviourEnumerator<SimEffectBehaviour> effects)
        {
            pendingEffects.RemoveAll(x => !effects.Contains(x));
        }
        
        // return the number of effects removed
        public int RemoveEffect(BlackSimManager simManager, Func<SimEffectBehaviour, bool> conditionCall, bool removeOnlyOne = true, bool triggerExpire = true)
        {
            // Removes active effects that satisfy conditionCall and returns how many went,
            // recording each id in EffectIdsRemovedThisTurn. With removeOnlyOne, the first match
            // is removed and every later entry is kept; otherwise all matches go. Example: three
            // matches give a count of 1 with removeOnlyOne and 3 without.
            int removeCount = 0;
            bool doRemove = true;

            activeEffects.RemoveAll(delegate (SimEffectBehaviour removeEffect)
            {
                // If we are only removing the one effect and we have already removed it
                if (removeOnlyOne && removeCount > 0)
                {
                    return false;
                }
                
                if (conditionCall(removeEffect))
                {
                    EffectIdsRemovedThisTurn.Add(removeEffect.id);
                    // triggerExpire picks between the expire handling and a cleanup plus refresh.
                    if (triggerExpire)
                    {
                        removeEffect.OnExpireRefreshIcon(simManager);
                    }
                    else
                    {
                        removeEffect.OnCleanUp(simManager);
                        removeEffect.OnRefresh(simManager, false);
                    }
                    if (removeOnlyOne)
                    {
                        removeCount++;
                        doRemove = false;
                        return true;
                    }

                    removeCount += doRemove ? 1 : 0;
                    return doRemove;
                }

                return false;
            });

            return removeCount;
        }

        /// <summary>
        /// Removes only the first active instance with the id, after its expire handling; nothing
        /// happens when none is active.
        /// </summary>
        public void RemoveFirstEffectWithId(BlackSimManager simManager, int effectId)
        {
            SimEffectBehaviour effect = activeEffects.FirstOrDefault(x => x.id == effectId);
            if (effect != null)
            {
                effect.OnExpireRefreshIcon(simManager);
                activeEffects.Remove(effect);
            }
        }

        /// <summary>
        /// Active instances get their expire handling before removal; pending ones with the id are
        /// dropped without a callback.
        /// </summary>
        public void RemoveAllEffectsWithId(BlackSimManager simManager, int effectId)
        {
            activeEffects.RemoveAll(delegate (SimEffectBehaviour removeEffect)
            {
                if (removeEffect.id == effectId)
                {
                    removeEffect.OnExpireRefreshIcon(simManager);
                    return true;
                }

                return false;
            });
            pendingEffects.RemoveAll(x => x.id == effectId);
        }

        /// <summary>
        /// Removes active effects of exactly effectType in the category, except passive spawns,
        /// recording their ids. The result is always true, whatever was removed.
        /// </summary>
        public bool RemoveEffectsByCategory(BlackSimManager simManager, string category, System.Type effectType)
        {
            activeEffects.RemoveAll(delegate (SimEffectBehaviour removeEffect)
            {
                if (removeEffect.GetType() == effectType
                    && removeEffect.effectCategory == category 
                    && !removeEffect.IsPassiveSpawn())
                {
                    EffectIdsRemovedThisTurn.Add(removeEffect.id);

                    removeEffect.OnExpireRefreshIcon(simManager);
                    return true;
                }

                return false;
            });
            return true;
        }

        /// <summary>
        /// When a removed effect is a trigger-by effect, takes back the status effects it gave to
        /// allies: for each result bundle aimed at allies, the first instance of that status effect
        /// is removed from every other visible agent of the owner's challenger.
        /// </summary>
        private void RemoveAllyEffectsOnRemove(BlackSimManager simManager, SimEffectBehaviour master)
        {
            SimEffectTriggerByBehaviour simSeb = master as SimEffectTriggerByBehaviour;
            if (simSeb != null && simSeb.resultEffects != null)
            {
                for (int j = 0; j < simSeb.resultEffects.Count; j++)
                {
                    SimEffectBundle container = simSeb.resultEffects[j];
                    if (container.statusTarget == StatusTargetAllyType)
                    {
                        int originId = playerAgent.GetObjectId();
                        SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId(originId);
                        foreach (SimPlayerAgent ally in challenger.playerAgents)
                        {
                            int allyId = ally.GetObjectId();
                            if (ally.isVisible && allyId != originId)
                            {
                                ally.behaviourComponent.RemoveFirstEffectWithId(simManager, container.statusEffectId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only status debuffs whose status is one of the two out-of-control values count as
        /// non-transferable.
        /// </summary>
        private bool IsEffectNonTransferable(SimEffectBehaviour effect)
        {
            SimApplyStatusDebuffBehaviour statusDebuff = effect as SimApplyStatusDebuffBehaviour;
            return statusDebuff != null && (statusDebuff.debuffStatus == OutOfControlDebuffStatus || statusDebuff.debuffStatus == OutOfControlTwoDebuffStatus);
        }

        // remove & expire the effect behaviour should trigger at expire, and the behaviour does not have passive spawn
        public void RemoveEffectsByCategory(BlackSimManager simManager, string category, bool removePassiveSpawn, bool removePendingEffects, bool ignoreNonTransferables)
        {
            // Removes active effects of a category, and pending ones when asked, never touching
            // seal ability effects. Passive spawns stay unless removePassiveSpawn is set, and
            // out-of-control debuffs stay when ignoreNonTransferables is set. Matches are
            // collected before removal so the lists are not changed while being scanned.
            List<SimEffectBehaviour> removals = new List<SimEffectBehaviour>();

            //Remove all matching active effects
            for (int i = 0; i < activeEffects.Count; i++)
            {
                if (activeEffects[i].effectCategory == category && !(activeEffects[i] is SimSealAbilityBehaviour))
                {
                    if (removePassiveSpawn || !activeEffects[i].IsPassiveSpawn())
                    {
                        if(!ignoreNonTransferables || !IsEffectNonTransferable(activeEffects[i]))
                        {
                            removals.Add(activeEffects[i]);
                        }                        
                    }
                }
            }

            for (int i = 0; i < removals.Count; ++i)
            {
                //Remove sidekick from ally by master's effect removal
                RemoveAllyEffectsOnRemove(simManager, removals[i]);

                // Active removals get cleanup and a refresh rather than the expire handling, and
                // their ids are recorded.
                removals[i].OnCleanUp(simManager);
                removals[i].OnRefresh(simManager, true, true);
                activeEffects.Remove(removals[i]);
                EffectIdsRemovedThisTurn.Add(removals[i].id);
            }

            if (removePendingEffects)
            {
                removals.Clear();

                // now remove pending effects from queue for removal
                for (int i = 0; i < pendingEffects.Count; i++)
                {
                    if (pendingEffects[i].effectCategory == category && !(pendingEffects[i] is SimSealAbilityBehaviour))
                    {
                        if (removePassiveSpawn || !pendingEffects[i].IsPassiveSpawn())
                        {
                            if (!ignoreNonTransferables || !IsEffectNonTransferable(pendingEffects[i]))
                            {
                                removals.Add(pendingEffects[i]);
                            }
                        }
                    }
                }

                // Pending removals get no callbacks, only removal and a recorded id.
                for (int i = 0; i < removals.Count; ++i)
                {
                    pendingEffects.Remove(removals[i]);
                    EffectIdsRemovedThisTurn.Add(removals[i].id);
                }
            }
        }

        /// <summary>
        /// Skips an action already in the list, so invoking the same action twice keeps one entry.
        /// </summary>
        public void AddAction(SimActionBehaviour sab)
        {
            if (!activeActions.Contains(sab))
            {
                activeActions.Add(sab);
            }
        }

        /// <summary>
        /// OnExpire runs before the action leaves the list.
        /// </summary>
        public void RemoveAction(BlackSimManager simManager, SimActionBehaviour sab)
        {
            sab.OnExpire(simManager);
            activeActions.Remove(sab);
        }

        public void ResetActiveActionEnumerator()
        {
            activeActions.ResetIndex();
        }

        // Updates the action
        public bool UpdateActions(BlackSimManager simManager)
        {
            // Steps through active actions one per call and returns true once the enumeration has
            // finished. An unfinished action returns false without advancing, so the next call
            // updates it again; an inactive or completed action moves the index on. This local
            // shadows the currentAction field.
            SimActionBehaviour currentAction = activeActions.Current;
            if (currentAction == null)
            {
                return true;
            }
            if (!currentAction.instance.isActive)
            {
                return !activeActions.MoveNext();
            }

            // Update behaviour will return complete if the behaviour has no more work to do
            if (currentAction.OnUpdate(simManager) == SimEventState.Complete)
            {
                return !activeActions.MoveNext();
            }

            return false;
        }

        /// <summary>
        /// Clears each target's list but keeps the keys, so CanUseAugment sees no use for any
        /// target afterwards.
        /// </summary>
        public void ResetAugmentUsage()
        {
            foreach (var item in _augmentsAppliedToAgentAppliedThisTurn)
            {
                item.Value.Clear();
            }
        }

        public void ResetSingleTargetEffectUsage()
        {
            _effectsUsedOncePerTurn.Clear();
        }

        /// <summary>
        /// Creates the target's list on first use; repeated use of the same augment adds duplicate
        /// entries.
        /// </summary>
        public void UseAugment(int augmentid, int targetAgentId)
        {
            IList<int> augmentsUsed;
            if(!_augmentsAppliedToAgentAppliedThisTurn.TryGetValue(targetAgentId, out augmentsUsed))
            {
                augmentsUsed = new List<int>();
                _augmentsAppliedToAgentAppliedThisTurn[targetAgentId] = augmentsUsed;
            }

            augmentsUsed.Add(augmentid);
        }

        /// <summary>
        /// True when the target has no list yet or the augment is not in it.
        /// </summary>
        public bool CanUseAugment(int augmentId, int targetAgentId)
        {
            IList<int> augmentsUsed;
            _augmentsAppliedToAgentAppliedThisTurn.TryGetValue(targetAgentId, out augmentsUsed);
            if (augmentsUsed == null) return true;

            // If not in collection, return true
            return !augmentsUsed.Contains(augmentId);
        }

        public void UseSingleTargetEffect(int effectId)
        {
            _effectsUsedOncePerTurn.Add(effectId);
        }

        /// <summary>
        /// True unless the id was used since the last reset.
        /// </summary>
        public bool CanUseSingleTargetEffect(int effectId)
        {
            return !_effectsUsedOncePerTurn.Contains(effectId);
        }

        /// <summary>
        /// Expires and removes every active action, working from a copy because RemoveAction
        /// changes the list during the loop.
        /// </summary>
        public void ForceExpireActions(BlackSimManager simManager)
        {
            List<SimActionBehaviour> setActions = new List<SimActionBehaviour>(activeActions);

            for (int i = 0; i < setActions.Count; ++i)
            {
                RemoveAction(simManager, setActions[i]);
            }
        }

        /// <summary>
        /// Iterates over a snapshot because RemoveAction changes the active list during the loop.
        /// </summary>
        public void RemoveExpiredActions(BlackSimManager simManager)
        {
            List<SimActionBehaviour> setActions = new List<SimActionBehaviour>(activeActions);

            for (int i = 0; i < setActions.Count; ++i)
            {
                RemoveAction(simManager, setActions[i]);
            }
        }

        /// <summary>
        /// Initialises the current action against the owner and opponent, invokes it, then
        /// registers it for UpdateActions. Nothing happens without a current action or an opponent;
        /// the result is always true.
        /// </summary>
        public bool InvokeAction(BlackSimManager simManager, SimPlayerAgent opponent)
        {
            if (currentAction != null && opponent != null)
            {
                currentAction.Initialize(simManager, playerAgent.GetObjectId(), opponent.GetObjectId());

                currentAction.OnInvoke(simManager);
                AddAction(currentAction);
            }

            return true;
        }
    }
}
