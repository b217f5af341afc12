/*
 * Authenticated GET request to /productkeys/products, sent with an empty body.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	[RhRoute("/productkeys/products", "GET")]
	[RhAuthenticated]
	public class GetProductsRequest
	{
	}
}
