/*
 * Relations of the requested type, echoing that relationType, together with a limit value.
 */
namespace online.common.services.relation
{
	public class RelationGetAllTypeResponse
	{
		public RelationResponseStatus responseStatus { get; set; }
		public long relationType { get; set; }
		public RelationDTO[] relations { get; set; }
		public long limit { get; set; }
	}
}
