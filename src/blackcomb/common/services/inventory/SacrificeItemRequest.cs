/*
 * Carries the slot id and sequence id of one item.
 */
namespace blackcomb.common.services.inventory
{
	public class SacrificeItemRequest
	{
		public long itemSlotId { get; set; }

		public long itemSequenceId { get; set; }
	}
}
