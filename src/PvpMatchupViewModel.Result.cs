public partial class PvpMatchupViewModel
{
    // The outcome of the last attack on this opponent.
    public enum Result
    {
        None,
        Won,
        Draw,
        Lost,
    }

    public Result result;
}
