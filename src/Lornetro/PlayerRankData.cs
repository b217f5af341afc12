namespace Lornetro
{
    /// <summary>
    /// The PlayerRankData growth curves read by name, at their PlayerRankDataIndexes id: Player_Level
    /// is the party cost a player may field at each player level.
    /// </summary>
    public enum PlayerRankData
    {
        Player_Level = PlayerRankDataIndexes.Cost,
    }
}
