/*
 * Holds the outcomes of an ignore call as an array of GiftResult values.
 */
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class IgnoreGiftResponse
	{
		public GiftResult[] results;
	}
}
