/*
 * Pairs a relation type with the max value sent for it in RelationGetAllResponse.
 */
namespace online.common.services.relation
{
	public class RelationLimit
	{
		public long relationType { get; set; }
		public long max { get; set; }
	}
}
