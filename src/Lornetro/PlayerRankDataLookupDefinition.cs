namespace Lornetro
{
    /// <summary>
    /// The versions of the player rank tables (SimDataTypes.PlayerRankData).
    /// </summary>
    public class PlayerRankDataLookupDefinition
    {
        public enum RankInfoTables
        {
            UCT1 = 1,
            UCT2 = 2,
        }
    }
}
