/*
 * Zero-based team deck tab indexes, with DEFAULT equal to TAB_1 (both 0).
 */
namespace blackcomb.common.services.teamdecks
{
    public static class BlackcombTeamDeckTab
    {
        public const int DEFAULT = 0;

        public const int TAB_1 = 0;
        public const int TAB_2 = 1;
        public const int TAB_3 = 2;
    }
}
