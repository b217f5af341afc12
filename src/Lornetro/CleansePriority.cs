namespace Lornetro
{
    // The cleanse buffs: what a buff of each kind does to the agent's debuffs and effects.
    public static class CleansePriority
    {
        public const string FrontEnd = "CleanseFrontEnd";
        public const string BackEnd = "CleanseBackEnd";
        public const string TappedDaze = "CleanseTappedDaze";
        public const string DOTFirst = "CleanseDOTFirst";
        public const string DOTSecond = "CleanseDOTSecond";
        public const string EffectDurationUp = "EffectDurationUp";
        public const string EffectDurationDown = "EffectDurationDown";
        public const string TurnCounting = "TurnCounting";
    }
}
