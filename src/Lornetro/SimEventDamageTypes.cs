/*
 * Damage type names as strings; besides Physical, Magical and True, they include Any, two healing
 * kinds and Effect.
 */
namespace Lornetro
{
    public static class SimEventDamageTypes
    {
        public const string Any = "Any";
        public const string Physical = "Physical";
        public const string Magical = "Magical";
        public const string True = "True";
        public const string Healing = "Healing";
        public const string DelayedHealing = "DelayedHealing";
        public const string Effect = "Effect";
    }
}
