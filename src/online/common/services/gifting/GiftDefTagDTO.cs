/*
 * A named tag attached to a gift definition by that definition's id.
 */
namespace online.common.services.gifting
{
	public class GiftDefTagDTO
	{
		public long id;
		public long giftDef_id;
		public string name;
	}
}
