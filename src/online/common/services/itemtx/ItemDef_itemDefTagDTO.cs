/*
 * A join row that links one item definition to one item definition tag.
 */
namespace online.common.services.itemtx
{
	public class ItemDef_itemDefTagDTO
	{
		public long id;
		public long itemDef_id;
		public long itemDefTag_id;
	}
}
