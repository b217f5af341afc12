/*
 * Meta keys attached to a match: its command log, replay data hash, parties, client version and
 * quest token.
 */
namespace blackcomb.common.services.inventory
{
    public static class MatchMetaKeys
	{
		public const string COMMAND_LOG = "commandLog";
        public const string REPLAY_SIM_DATA_HASH = "replaySimDataHash";
        public const string ATTACKER_PARTY = "AttackerParty";
        public const string DEFENSE_PARTY = "DefenderParty";
		public const string CLIENT_VERSION = "clientVersion";
        public const string QUESTS_TOKEN = "questToken";
        public const string PARTY = "party";
    }
}
