/*
 * Authenticated POST to /relationgetalltype asking for the relations of one relationType.
 */
namespace online.common.services.relation
{
	[RhRoute("/relationgetalltype", "POST")]
	[RhAuthenticated]
	public class RelationGetAllTypeRequest
	{
		public long relationType { get; set; }
	}
}
