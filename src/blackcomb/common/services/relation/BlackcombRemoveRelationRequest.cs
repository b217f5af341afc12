/*
 * Authenticated POST body holding the relation removals, which are answered one per entry, in
 * order.
 */
using online.common;
using online.common.services.relation;

namespace blackcomb.common.services.relation
{
	[RhAuthenticated]
	[RhRoute("/blackcombRemoveRelation", "POST")]
	public class BlackcombRemoveRelationRequest
	{
		public RelationRemoveRequest[] removeRequests { get; set; }
	}
}
