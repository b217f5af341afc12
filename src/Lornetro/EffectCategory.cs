namespace Lornetro
{
    public static class EffectCategory
    {
        // Effects that weaken the agent (the debuffs), and the effects that make it kill itself.
        public const string FALLEN = SimEffectCategory.DEBUFF;
        public const string SUICIDE = "Suicide";
    }
}
