/*
 * POST to /accounts/resetPassword naming only an email address.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/resetPassword", "POST")]
	public class ResetPasswordRequest
	{
		public string email;
	}
}
