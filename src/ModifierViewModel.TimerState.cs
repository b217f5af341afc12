public partial class ModifierViewModel
{
    // Whether a modifier runs out (and is still running) or lasts.
    public enum ModifierTimerState
    {
        NON_EXPIRABLE,
        ACTIVE,
    }
}
