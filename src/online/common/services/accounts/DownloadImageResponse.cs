/*
 * Maps each requested user id to an image string.
 */
namespace online.common.services.accounts
{
	public class DownloadImageResponse
	{
		public System.Collections.Generic.Dictionary<string, string> imagesByUserId;
	}
}
