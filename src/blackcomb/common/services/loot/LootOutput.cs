using Lornetro;

namespace blackcomb.common.services.loot
{
	/// <summary>
	/// Loot as stored in saved meta (one item a map of type, item def and quantities).
	/// </summary>
	public class LootOutput
	{
		public class Item
		{
			public SimLootType LootType { get; set; }

			public long ItemDefId { get; set; }

			public long DefaultQty { get; set; }

			public long AltQty { get; set; }
		}
	}
}
