/*
 * Response to the products request: an array of product records.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class GetProductsResponse
	{
		public ProductDTO[] products;
	}
}
