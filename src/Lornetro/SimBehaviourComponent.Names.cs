namespace Lornetro
{
    public partial class SimBehaviourComponent
    {
        // The expiry and rule values an effect override leaves as they were.
        public const string NoType = SimEffectExpireType.Normal;

        // Effects of these expiry types tick at turn updates: always, while their duration lasts, on the
        // caster's team turns, or on the affected agent's team turns.
        public const string NoExpireType = SimEffectExpireType.Normal;
        public const string ConditionExpireType = SimEffectExpireType.Duration;
        public const string TurnAllyExpireType = SimEffectExpireType.TurnStart;
        public const string TurnEnemyExpireType = SimEffectExpireType.TurnEnd;

        // Stacking rules: every application is kept, a new one replaces an older one, or it is kept only when none is active.
        public const string WildStatusRuleType = SimEffectStatusRuleType.Unlimited;
        public const string NormalStatusRuleType = SimEffectStatusRuleType.Temporary;
        public const string ExclusiveStatusRuleType = SimEffectStatusRuleType.NonStackableUnique;

        // Conditions that lengthen or shorten incoming effects.
        public const string ConditionExtensionStatus = "ConditionExtension";
        public const string ConditionCancellationDebuffStatus = "ConditionCancellation";
        public const string ConditionCompoundingDebuffStatus = "ConditionCompounding";
        public const string ConditionReductionStatus = "ConditionReduction";

        // Events passed to an agent's effects when it takes damage or provokes an effect.
        public const string TRIGGER_AGENT_TAKE_DIRECT_DAMAGE = "TakeDirectDamage";
        public const string TRIGGER_AGENT_TAKE_SPREAD_DAMAGE = "TakeSpreadDamage";
        public const string TRIGGER_AGENT_PROVOKE_EFFECT = "ProvokeEffect";

        public const string StatusTargetAllyType = SimSystemAgentTargeting.EffectTargetingMethods.TargetAllAllies;

        // Debuffs that take control away from the agent; they are never transferred.
        public const string OutOfControlDebuffStatus = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN;
        public const string OutOfControlTwoDebuffStatus = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE;
    }
}
