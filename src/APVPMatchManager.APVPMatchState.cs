public partial class APVPMatchManager
{
    /// <summary>
    /// Reads None, the enum's first value, until it is set.
    /// </summary>
    public APVPMatchState MatchState { get; private set; }

    public enum APVPMatchState
    {
        None,
        NormalMatch,
        Revenge,
        Replay,
        DefenseTest,
    }
}
