/*
 * Product record with its id, name, description and an itemTx_id reference.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class ProductDTO
	{
		public long id;
		public string name;
		public string description;
		public long itemTx_id;
	}
}
