/*
 * Response body that carries an array of product key redemption records.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class GetProductKeyRedemptionsResponse
	{
		public ProductKeyRedemption[] productKeyRedemptions;
	}
}
