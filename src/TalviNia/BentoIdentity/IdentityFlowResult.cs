/*
 * Result code and debug text for an identity flow, covering link, login, switch, cancellation and
 * logout outcomes.
 */
namespace TalviNia.BentoIdentity
{
	public class IdentityFlowResult
	{
		public enum Code
		{
			Unknown,
			Success,
			Failed_InvalidLink,
			Failed_InvalidLogin,
			Failed_InvalidSwitch,
			Failed_ServerUnreachable,
			Failed_UserCanceled,
			Failed_UserLogout,
		}

		public Code code;
		public string debugReason;
	}
}
