/*
 * The states an invitation can be in; Pending comes first, so it is the default value.
 */
namespace online.common.services.invitation
{
	public enum InvitationStatus
	{
		Pending,
		Accepted,
		Rejected,
		Canceled,
		Expired
	}
}
