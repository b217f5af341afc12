/*
 * Outcomes of a gift operation; SUCCESS comes first, so a field that is never set reads as
 * SUCCESS.
 */
namespace online.common.services.gifting
{
	public enum GiftResult
	{
		SUCCESS,
		FAILURE_UNKNOWN,
		FAILURE_NOT_FOUND,
		FAILURE_LIMIT_REACHED,
		FAILURE_ITEM_LOCKED,
		FAILURE_NOT_ALLOWED
	}
}
