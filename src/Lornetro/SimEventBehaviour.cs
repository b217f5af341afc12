/*
 * Defines the base behaviour for simulation events: a tunable object with an AI type and rating,
 * an event type, an optional summon character and an EventBehaviourInstance that holds per-use
 * state. The manager-facing lifecycle starts with Initialize, which records self and target ids
 * and the team turn count in the instance. OnInvoke, OnUpdate and OnExpire follow, and OnExpire
 * calls OnCleanUp and then clears the instance's active flag. The base OnUpdate only posts a
 * BehaviourOnUpdated event and reports Complete, and subclasses override the virtual steps. Agent
 * lookups go through ids stored in the instance, so the instance must exist before any lifecycle
 * call.
 */
using GARLETOR;

using common.x.tinyjson;
using Lornetro;

namespace Lornetro
{
    [System.Serializable]
    public class SimEventBehaviour : SimTunableObject
    {
        [StringDropDown(typeof(SimEventAIType))]
        [Include]
        public string aiType;
        public int aiRating;
        public SimEventTypes eventType;

        [Exclude]
        public EventBehaviourInstance instance;
        [Include]
        public string summonCharacter { get; set; }

        public SimEventBehaviour(SimDataTypes dataType) : base(dataType)
        {

        }

        public SimEventBehaviour(SimEventTypes eventType, SimDataTypes dataType) : base(dataType)
        {
            instance = new EventBehaviourInstance();
            this.eventType = eventType;
        }

        //copy constructor
        public SimEventBehaviour(SimEventBehaviour copyFrom) : base(copyFrom.dataType)
        {
            // Copies each field and gives the copy a new EventBehaviourInstance built from the
            // source's, so the copy does not reuse the source's instance object. A null instance
            // stays null.
            id = copyFrom.id;
            aiType = copyFrom.aiType;
            aiRating = copyFrom.aiRating;
            eventType = copyFrom.eventType;
            summonCharacter = copyFrom.summonCharacter;
            if (copyFrom.instance != null)
            {
                instance = new EventBehaviourInstance(copyFrom.instance);
            }
        }

        public virtual SimEventBehaviour Clone()
        {
            // Subclasses override Clone so the copy keeps their runtime type. This base version
            // always yields a plain SimEventBehaviour.
            SimEventBehaviour behaviour = new SimEventBehaviour(this);
            return behaviour;
        }

        public virtual bool HasCompleted()
        {
            return true;
        }

        public virtual void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
        {
            int turnCounter = simManager.GetTeamTurnCount();
            // Stores the self and target ids and the current team turn count in the instance. The
            // agent getters below rely on these ids.
            instance.UpdateEventBehaviourInstance(selfId, selfTargetId, false, turnCounter);
        }

        public virtual void OnInvoke(BlackSimManager simManager)
        {
            instance.isActive = true;

            if (string.IsNullOrEmpty(summonCharacter) == false)
            {
                // The source agent is passed as the summoner and the affected agent as the
                // opponent argument. This posts a SummonCharacter event rather than spawning
                // anything directly.
                SummonCharacter(simManager, GetSourceAgent(simManager), GetAffectedAgent(simManager));
            }
        }

        public int GetTurnInitializedOn()
        {
            return instance.TurnInitialized;
        }

        public virtual bool ShouldAddToActiveEffects(BlackSimManager simManager)
        {
            return true;
        }

        public virtual SimEventState OnUpdate(BlackSimManager simManager)
        {
            AddOnUpdateEvent(simManager);

            return SimEventState.Complete;
        }

        public virtual void OnCleanUp(BlackSimManager simManager)
        {
        }

        public virtual void OnExpire(BlackSimManager simManager)
        {
            // Cleanup runs before the instance is marked inactive, so OnCleanUp overrides still
            // see it active.
            OnCleanUp(simManager);
            instance.isActive = false;
        }

        protected void AddOnUpdateEvent(BlackSimManager simManager)
        {
            // The event carries the source and affected agents plus this behaviour's id, so
            // listeners can tell which behaviour updated.
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.BehaviourOnUpdated, GetSourceAgent(simManager), GetAffectedAgent(simManager), id);
            simManager.AddSimEvent(simEvent);
        }

        public void SummonCharacter(BlackSimManager simManager, SimObject simSelf, SimObject simOpponent)
        {
            BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.SummonCharacter, simSelf, simOpponent, id);
            simManager.AddSimEvent(simEvent);
        }

        public override bool Validate()
        {
            return base.Validate();
        }

        protected SimPlayerAgent GetAffectedAgent(BlackSimManager simManager)
        {
            // Each of these getters resolves one id held in the instance through the manager.
            return simManager.GetAgentByID(instance.selfId);
        }

        protected SimPlayerAgent GetAffectedTargetAgent(BlackSimManager simManager)
        {
            return simManager.GetAgentByID(instance.selfTargetId);
        }

        protected SimPlayerAgent GetSourceAgent(BlackSimManager simManager)
        {
            return simManager.GetAgentByID(instance.sourceId);
        }

        protected SimPlayerAgent GetSourceTargetAgent(BlackSimManager simManager)
        {
            return simManager.GetAgentByID(instance.sourceTargetId);
        }

        public bool IsEventAiType(string targetType, bool exactMatch = true)
        {
            // Exact mode compares the strings directly. Otherwise both types are mapped through
            // SimEventAIType.GetCategory, and only the categories must match.
            if (exactMatch)
            {
                return targetType == aiType;
            }
            else
            {
                return SimEventAIType.GetCategory(targetType) == SimEventAIType.GetCategory(aiType);
            }
        }

        public bool IsEventAiType(string targetType, int minAiRating, int maxAiRating, bool exactTypeMatch = true)
        {
            if (IsEventAiType(targetType, exactTypeMatch) == true)
            {
                // Rating bounds are inclusive: with min 2 and max 4, a rating of 4 matches and 5
                // does not. A type mismatch returns false without checking the rating.
                return (this.aiRating >= minAiRating && this.aiRating <= maxAiRating);
            }

            return false;
        }

        public override string ToString()
        {
            // Produces the id, the name and the runtime type name, for example "5-Shield
            // (SimPassiveBehaviour)".
            return string.Format("{0}-{1} ({2})", this.id, name, GetType().Name);
        }
    }
}
