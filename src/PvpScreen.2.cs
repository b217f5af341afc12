public partial class PvpScreen
{
    // The tabs of the PvP screen, in the order of its StateCollection's states.
    public enum Tabs
    {
        Matchup,
        Defense,
        Ranking,
        Rewards,
    }
}
