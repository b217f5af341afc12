namespace Lornetro
{
    // Damage affinities an effect may name beyond the plain damage types.
    public static class SimDamageTypes
    {
        public const string TRUE = SimEventDamageTypes.True;
        public const string RANDOM = "Random";
        public const string IMMUNE = "Immune";
        public const string REDIRECT = "Redirect";
    }
}
