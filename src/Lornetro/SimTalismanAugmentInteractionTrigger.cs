/*
 * Values a talisman augment's interaction trigger may take: the single grades OK, GOOD and
 * PERFECT, and groups such as ALL.
 */
namespace Lornetro
{
    public static class SimTalismanAugmentInteractionTrigger
    {
        public const string ALL = "ALL";
        public const string OK = "OK";
        public const string GOOD = "GOOD";
        public const string PERFECT = "PERFECT";
        public const string GOOD_AND_ABOVE = "GOOD_AND_ABOVE";
        public const string NONPERFECT = "NONPERFECT";
    }
}
