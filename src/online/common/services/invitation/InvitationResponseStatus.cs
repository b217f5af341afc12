/*
 * Outcomes of an invitation response; Success comes first, so it is the default value.
 */
namespace online.common.services.invitation
{
	public enum InvitationResponseStatus
	{
		Success,
		Failure_Unknown,
		Failure_InvitationNotFound,
		Failure_InvitationOverflow,
		Failure_UserNotFound,
		Failure_NotAllowed
	}
}
