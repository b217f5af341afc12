/*
 * String keys that name the item def id and the quantity of a reward.
 */
namespace blackcomb.common.services.challenges
{
	public static class ChallengeRewardKey
	{
		public const string ITEM_DEF_ID = "itemDefId";
		public const string QUANTITY = "quantity";
	}
}
