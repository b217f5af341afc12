using blackcomb.common.services.players;

namespace blackcomb.common.services
{
	/// <summary>
	/// Keys of a user's meta that the friend recommendations read.
	/// </summary>
	public static class BlackcombCommonConstants
	{
		public const string META_LAST_PLAYED_KEY = UserMetaKeys.PLAYER_LASTPLAYED;
		public const string META_LEVEL_KEY = UserMetaKeys.PLAYER_LEVEL;
	}
}
