/*
 * A slot definition: its name and type, a sequence limit, and an optional expansion limit and
 * expansion item definition.
 */
namespace online.common.services.itemtx
{
	public class ItemSlotDTO
	{
		public long id;
		public string name;
		public long slotType;
		public int sequenceLimit;
		public int? expansionLimit;
		public long? expansionItemDef_id;
	}
}
