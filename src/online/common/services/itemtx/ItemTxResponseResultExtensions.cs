/*
 * Decides whether an ItemTxResponse.Result counts as success: Success and the eight min/max
 * quantity and level warnings return true, and every other value, including members added later,
 * falls to default and returns false.
 */
namespace online.common.services.itemtx
{
	public static class ItemTxResponseResultExtensions
	{
		public static bool IsSuccessful(this ItemTxResponse.Result result)
		{
			switch (result)
			{
				case ItemTxResponse.Result.Warning_MinDefQuantityReached:
				case ItemTxResponse.Result.Warning_MaxDefQuantityReached:
				case ItemTxResponse.Result.Warning_MinDefLevelReached:
				case ItemTxResponse.Result.Warning_MaxDefLevelReached:
				case ItemTxResponse.Result.Warning_MinInstQuantityReached:
				case ItemTxResponse.Result.Warning_MaxInstQuantityReached:
				case ItemTxResponse.Result.Warning_MinInstLevelReached:
				case ItemTxResponse.Result.Warning_MaxInstLevelReached:
				case ItemTxResponse.Result.Success:
					return true;
				default:
					return false;
			}
		}
	}
}
