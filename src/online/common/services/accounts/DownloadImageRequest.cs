/*
 * Authenticated POST asking /accounts/downloadImage for the listed users' images.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/downloadImage", "POST")]
	[RhAuthenticated]
	public class DownloadImageRequest
	{
		public string[] userIds;
	}
}
