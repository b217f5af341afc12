/*
 * Authenticated POST to /productkeys/redeem carrying the product key to redeem.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	[RhRoute("/productkeys/redeem", "POST")]
	[RhAuthenticated]
	public class RedeemProductKeyRequest
	{
		public string productKey;
	}
}
