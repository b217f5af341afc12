/*
 * Rule types of a status effect; DEFAULT is the only one.
 */
namespace Lornetro
{
    public static class StatusEffectInstance
    {
        public enum StatusRuleType
        {
            DEFAULT,
        }
    }
}
