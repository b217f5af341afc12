/*
 * Numeric match type ids from 0 to 3, with Default as 0.
 */
namespace blackcomb.common.services.match
{
	public static class BlackcombMatchTypeIds
	{
		public const long Default = 0;
		public const long RecommendedFriends = 1;
		public const long AsyncPVP = 2;
        public const long AsyncPVPHiddenMMR = 3;
	}
}
