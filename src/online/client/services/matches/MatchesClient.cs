using online.client.bootstrap;
using online.common.services.matches;

namespace online.client.services.matches
{
	public class MatchesClient : AbstractServiceClient, IMatchesClient
	{
		public MatchesClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		public IServiceRequest<CreateMatchResponse> CreateMatch(string map, string matchType, int maxPlayers)
		{
			return CreatePostServiceRequest<CreateMatchRequest, CreateMatchResponse>()
				.WithPostBody(new CreateMatchRequest { map = map, matchType = matchType, maxPlayers = maxPlayers });
		}

		public IServiceRequest<MatchReportResponse> GetReport(string reportId)
		{
			return CreateGetServiceRequest<GetMatchReportRequest, MatchReportResponse>()
				.WithUriToken("reportId", reportId);
		}
	}
}
