/*
 * Debuff type names as strings; Taunt reuses the condition status constant, so the two compare
 * equal.
 */
namespace Lornetro
{
    public static class SimDebuffTypes
    {
        public const string Taunt = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_TAUNT;
        public const string TauntResistance = "TauntResistance";
        public const string FlashResistance = "FlashResistance";
        public const string Paralyze = "Paralyze";
    }
}
