/*
 * Value struct that ties a required rank to a loot table and an image path.
 */
using blackcomb.common.services.inventory;

namespace blackcomb.common.services.inventory
{
	public struct IntervalRewardData
	{
		public int requiredRank;
		public string lootTable;
		public string imagePath;
	}
}
