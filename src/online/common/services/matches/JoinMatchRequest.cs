/*
 * Request for POST /matches/{matchId}/join, marked RhAuthenticated, carrying only the matchId that
 * the route names.
 */
namespace online.common.services.matches
{
    [RhAuthenticated]
    [RhRoute("/matches/{matchId}/join", "POST")]
    public class JoinMatchRequest
    {
        public JoinMatchRequest()
        {
        }

        public string matchId { get; set; }
    }
}
