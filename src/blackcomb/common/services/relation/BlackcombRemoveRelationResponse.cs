using blackcomb.common.services.players;
using online.common.services.relation;

namespace blackcomb.common.services.relation
{
	public class BlackcombRemoveRelationResponse
	{
		/// <summary>
		/// One answer per RelationRemoveRequest, in the order sent.
		/// </summary>
		public RelationRemoveResponse[] removeResponses { get; set; }

		/// <summary>
		/// Per removed relation, e.g. "Trooper Free" when a rented trooper was let go with it.
		/// </summary>
		public string[] results { get; set; }

		public BlackcombPlayerDTO player { get; set; }
	}
}
