/*
 * Authenticated POST to /relationremove that names the relation by its id.
 */
namespace online.common.services.relation
{
	[RhRoute("/relationremove", "POST")]
	[RhAuthenticated]
	public class RelationRemoveRequest
	{
		public long id { get; set; }
	}
}
