/*
 * Adds a MatchOutcome to each player stat; when unset, it reads as Undefined, whose value is zero.
 */
namespace online.common.services.matches
{
	public partial class SubmitMatchReportRequest
	{
		public partial class PlayerStat
		{
			public MatchOutcome outcome { get; set; }
		}
	}
}
