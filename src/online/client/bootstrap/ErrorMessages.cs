/*
 * Holds a fixed error text for analytics data failing its signature check.
 */
namespace online.client.bootstrap
{
	public static class ErrorMessages
	{
		public const string INVALID_ANALYTICS_RECEIPT = "Saved analytics data failed its signature check";
	}
}
