/*
 * One link outcome with the identity, any user already holding it and that user's save game.
 * SUCCESS is the enum's zero value, so an unset result reads as success.
 */
namespace online.common.services.accounts
{
	public class LinkExternalIdentityResult
	{
		public enum Result
		{
			SUCCESS,
			ACCOUNT_ALREADY_IN_USE,
			AUTHENTICATION_FAILED,
			INVALID_EMAIL_ADDRESS,
			ALREADY_LINKED,
			UNKNOWN_ERROR
		}

		public Result result;
		public ExternalIdentityDTO externalIdentity;
		public UserInfo existingUserWithExternalIdentity;
		public SaveGameDescription saveGameDesc;
	}
}
