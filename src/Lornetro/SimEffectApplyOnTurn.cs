namespace Lornetro
{
    // On which turns an effect is applied: every turn, or only the first.
    public static class SimEffectApplyOnTurn
    {
        public const string ALL = "All";
    }
}
