/*
 * Names of the conditions an agent may be checked for: being taunted, having taunt resistance, and
 * being blinded.
 */
namespace Lornetro
{
    public static class SimConditionTypes
    {
        public const string IsTaunted = "IsTaunted";
        public const string HasTauntRessistance = "HasTauntResistance";
        public const string IsBlinded = "IsBlinded";
    }
}
