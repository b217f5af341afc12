namespace online.common.services.relation
{
	[RhRoute("/relationgetall", "POST")]
	[RhAuthenticated]
	public class RelationGetAllRequest
	{
		public System.Collections.Generic.Dictionary<string, string> cacheHashes { get; set; }
	}
}
