/*
 * Version key strings for the challenge fetch, changed items and updated player parts.
 */
namespace blackcomb.common.versioning
{
	public static class IapTxSuccessDtoVersionKeys
	{
		public const string CHALLENGES_FETCH_0 = "FetchChallengeResponse0";
		public const string ITEMSCHANGED = "ItemsChanged";
		public const string PLAYERUPDATED = "PlayerUpdated";
	}
}
