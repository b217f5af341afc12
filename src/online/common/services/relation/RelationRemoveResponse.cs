/*
 * Result of removing a relation: a status and the record of the deleted relation.
 */
namespace online.common.services.relation
{
	public class RelationRemoveResponse
	{
		/// <summary>
		/// Same members in the same order as RelationResponseStatus, so the numeric values of the
		/// two match.
		/// </summary>
		public enum ResponseStatus
		{
			OK,
			Failure_Unknown,
			Failure_RelationNotFound,
			Failure_RelationOverflow,
			Failure_UserNotFound,
			Failure_AlreadyRelated
		}

		public ResponseStatus responseStatus { get; set; }
		public RelationDTO deletedRelation { get; set; }
	}
}
