/*
 * One ranking row, with the same fields as AsyncPVPDefenderDTO except defensePartyAI and
 * assignedEddie.
 */
using online.common.services;

namespace blackcomb.common.services.asyncpvp
{
    public class AsyncPVPRankingPlayerDTO
    {
        public long userId { get; set; }
        public long playerLevel { get; set; }
        public UserInfo userInfo { get; set; }
        public int vp { get; set; }
        public int division { get; set; }
        public int rank { get; set; }
    }
}
