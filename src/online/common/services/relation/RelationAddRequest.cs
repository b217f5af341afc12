/*
 * Authenticated POST to /relationadd naming the target user and the relation type.
 */
namespace online.common.services.relation
{
	[RhRoute("/relationadd", "POST")]
	[RhAuthenticated]
	public class RelationAddRequest
	{
		public long dest_user_id { get; set; }
		public long relationType { get; set; }
	}
}
