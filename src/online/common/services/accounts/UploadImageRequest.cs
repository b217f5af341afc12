/*
 * Authenticated POST to /accounts/uploadImage carrying the image as one string.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/uploadImage", "POST")]
	[RhAuthenticated]
	public class UploadImageRequest
	{
		public string imageData;
	}
}
