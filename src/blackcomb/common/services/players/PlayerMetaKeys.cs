/*
 * Player meta keys for level progress, plus two S15 keys for the last claim and the first
 * interaction.
 */
namespace blackcomb.common.services.players
{
	public static class PlayerMetaKeys
	{
        public const string LEVEL_PROGRESS = "levelProgress";

        public const string SATELLITE15_LAST_CLAIMED = "S15";

        public const string SATELLITE15_FIRST_INTERACTION = "S15First";
        
    }
}
