/*
 * Pairs two AsyncPVPPlayerStatValues snapshots, lastWeekStats and bestStats; both start null.
 */
namespace blackcomb.common.services.asyncpvp
{
    public class AsyncPVPStats
    {
        public AsyncPVPStats ()
        {
        }

        public AsyncPVPPlayerStatValues lastWeekStats { get; set; }
        public AsyncPVPPlayerStatValues bestStats { get; set; }

    }
}
