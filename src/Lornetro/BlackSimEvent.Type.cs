/*
 * Extends the engine's SimEvent with the battle's own event kinds and a payload. EventType casts
 * the inherited numeric type to the local Type, so a number with no member here comes back
 * unnamed.
 */
using GARLETOR;

namespace Lornetro
{
    public partial class BlackSimEvent : SimEvent
    {
        // Numbers start above the engine's own SimEvent.Type values.
        public new enum Type
        {
            /// <summary>
            /// AgentCreated is 100 and each later member is one more, so GameEnded is 134; putting
            /// a member in the middle renumbers every one after it.
            /// </summary>
            AgentCreated = 100,
            AgentDied,
            AgentRevived,
            ActionChosen,
            ActionInvoke,
            ActionExpire,
            BehaviourOnUpdated,
            BehaviourHadEffect,
            InteractionInvoke,
            InteractionResulted,
            TurnPrepare,
            TurnStartRefresh,
            AgentTurnComplete,
            TurnEnded,
            HealthChangedActions,
            EnergyChanged,
            SpecialChanged,
            DisplayKicker,
            SummonCharacter,
            EffectInvoke,
            EffectRefresh,
            EffectExpire,
            EffectAnimation,
            Team1EffectInvoked,
            ArmorActiveEvent,
            ArmorUpdateEvent,
            AnimationAgentSwap,
            AnimationControllerChange,
            SwapAgent,
            AutoplayStateChanged,
            TimeShifted,
            InitialWave,
            ClearWave,
            BeginNextWave,
            GameEnded,
        }

        // Whether what raised the event was triggered by a passive.
        public enum TriggerType
        {
            Normal,
            Passive,
        }

        public EventPayload payload;

        public Type EventType
        {
            get { return (Type)type; }
        }
    }
}
