/*
 * Adds an InvitationStatus property to the partial InvitationDTO; when unset, it reads as Pending.
 */
namespace online.common.services.invitation
{
	public partial class InvitationDTO
	{
		public InvitationStatus status { get; set; }
	}
}
