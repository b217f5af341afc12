/*
 * Sends one gameplay mode's updated team decks and default deck id to the server; the success
 * handler does nothing and the failure handler returns false for every failure, so callers act
 * only through the returned request.
 */
using blackcomb.client;
using online.client.bootstrap;

namespace blackcomb.common.services.teamdecks
{
	public class BlackcombTeamDeckClient : AbstractServiceClient
	{
		public BlackcombTeamDeckClient(RequestFactory requestFactory)
		: base(requestFactory)
		{
		}

		public IServiceRequest<BlackcombUpdateTeamDecksReponse> UpdateTeamDecks(string gameplayeMode, int defaultTeamDeck, BlackcombTeamDeckDto[] updatedTeamDecks)
		{
			var req = new BlackcombUpdateTeamDecksRequest()
			{
				gameplayMode = gameplayeMode,
				defaultDeckId = defaultTeamDeck,
				updatedTeamDecks = updatedTeamDecks,
			};

			return CreatePostServiceRequest<BlackcombUpdateTeamDecksRequest, BlackcombUpdateTeamDecksReponse>()
				.WithPostBody(req)
				.WithSuccessHandler(
					resp => {
					}
				)
				.WithFailureHandler(
					(IRequestInfo reqInfo, int reason, string desc) => {
						return false;
					}
				);
		}
    }
}
