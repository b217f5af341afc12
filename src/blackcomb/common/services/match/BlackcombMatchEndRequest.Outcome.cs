/*
 * Adds the match outcome field to the match end request.
 */
using online.common.services.matches;

namespace blackcomb.common.services.match
{
	public partial class BlackcombMatchEndRequest
	{
		public MatchOutcome matchOutcome { get; set; }
	}
}
