/*
 * Declares match creation for a map, a match type and a player cap, plus report lookup by id.
 */
using online.client.bootstrap;
using online.common.services.matches;

namespace online.client.services.matches
{
    public interface IMatchesClient
    {
        IServiceRequest<CreateMatchResponse> CreateMatch(string map, string matchType, int maxPlayers);

        IServiceRequest<MatchReportResponse> GetReport(string reportId);
    }
}
