/*
 * Value struct holding an item def id, a loot type and a quantity.
 */
namespace blackcomb.common.services.challenges
{
	public struct ChallengeItem
	{
		public long itemDefId;
		public long lootType;
		public long quantity;
	}
}
