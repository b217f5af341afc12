/*
 * Full relation list, with a limit for each relation type and a string-to-string map of cache
 * hashes.
 */
namespace online.common.services.relation
{
	public class RelationGetAllResponse
	{
		public RelationResponseStatus responseStatus { get; set; }
		public RelationDTO[] relations { get; set; }
		public RelationLimit[] relationLimits { get; set; }
		public System.Collections.Generic.Dictionary<string, string> cacheHashes { get; set; }
	}
}
