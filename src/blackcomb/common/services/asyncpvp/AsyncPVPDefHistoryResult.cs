/*
 * Names the result values of the defense history answer; two alias the response's own constants
 * and PARTIAL_SUCCESS is its own literal.
 */
namespace blackcomb.common.services.asyncpvp
{
	/// <summary>
	/// Values of AsyncPVPDefHistoryResponse.result.
	/// </summary>
	public static class AsyncPVPDefHistoryResult
	{
		public const string SUCCESS = AsyncPVPDefHistoryResponse.Result.Success;
		public const string PARTIAL_SUCCESS = "Partial_Success";
		public const string PLAYER_NEVER_PVPED = AsyncPVPDefHistoryResponse.Result.NoAPVPStateFound;
	}
}
