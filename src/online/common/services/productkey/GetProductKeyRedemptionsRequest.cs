/*
 * Asks by GET for product key redemptions; the request has no fields.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	[RhRoute("/productkeys/redemptions", "GET")]
	[RhAuthenticated]
	public class GetProductKeyRedemptionsRequest
	{
	}
}
