/*
 * Six status rule names as strings; SimEffectDefinitionManager.StatusRuleType adds AppendCondition
 * as a further rule alongside these.
 */
namespace Lornetro
{
    public static class SimEffectStatusRuleType
    {
        public const string Stackable = "Stackable";
        public const string NonStackableUnique = "NonStackableUnique";
        public const string NonStackableHighest = "NonStackableHighest";
        public const string NonStackableLongest = "NonStackableLongest";
        public const string Temporary = "Temporary";
        public const string Unlimited = "Unlimited";
    }
}
