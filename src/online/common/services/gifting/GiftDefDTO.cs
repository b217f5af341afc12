/*
 * A gift definition: its name and description, the id of its item transaction, a requestable flag
 * and metadata.
 */
namespace online.common.services.gifting
{
	public class GiftDefDTO
	{
		public long id;
		public string name;
		public string description;
		public long itemTx_id;
		public bool isRequestable;
		public string meta;
	}
}
