/*
 * An item transaction definition: its id, name, description and metadata.
 */
namespace online.common.services.itemtx
{
	public class ItemTxDTO
	{
		public long id;
		public string name;
		public string description;
		public string meta;
	}
}
