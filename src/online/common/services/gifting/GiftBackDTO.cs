/*
 * Links a gift definition id to the gift definition id sent back for it.
 */
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class GiftBackDTO
	{
		public long giftDef_id;
		public long giftBackDef_id;
	}
}
