/*
 * Status used by both get-all responses. OK is zero, which is also the default.
 */
namespace online.common.services.relation
{
	public enum RelationResponseStatus
	{
		OK,
		Failure_Unknown,
		Failure_RelationNotFound,
		Failure_RelationOverflow,
		Failure_UserNotFound,
		Failure_AlreadyRelated
	}
}
