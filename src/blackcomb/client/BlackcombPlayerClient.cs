/*
 * Holds the client-side copy of the current player record and offers one server call that updates
 * a player meta flag. Player is null until the first Update(BlackcombPlayerDTO). The party update
 * and ClearNonPVEAlliesFromParty both write through Player, so they need it set first.
 */
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using online.client.bootstrap;

namespace blackcomb.client {
	public class BlackcombPlayerClient : AbstractServiceClient {
		public const long FIRST_EDDIE_ID = 30000000L;
		public const long DEFAULT_EDDIE_ID = 30000000L;
		public const long FIRST_ALLIE_ID = 31000000L;
		public const long DEFAULT_ALLIE_ID = -1L;
		public const long DEFAULT_QUEST_ID = 90000000L;

		public BlackcombPlayerDTO Player { get; private set; }
		
		public BlackcombPlayerClient(RequestFactory requestFactory) : base(requestFactory) {}
		
		public void Update(BlackcombPlayerDTO player) {
			Player = player;
		}

		public void Update(BlackcombPartyDTO party) {
			Player.partyDTO = party;
		}

		public void ClearNonPVEAlliesFromParty() {
			// Only the third ally slot is cleared; every other party slot keeps its value.
			Player.partyDTO.ally3SlotSequence = null;
		}

		public IServiceRequest<UpdatePlayerMetaFlagResponse> UpdatePlayerMetaFlag(UpdatePlayerMetaFlagRequest request) {
			var serviceRequest = CreatePostServiceRequest<UpdatePlayerMetaFlagRequest, UpdatePlayerMetaFlagResponse>()
				.WithPostBody(request)
				.WithSuccessHandler(resp => {
					// On success the whole Player record is replaced by the server's copy.
					Update(resp.updatedPlayer);
				})
				.WithFailureHandler((reqInfo, reason, desc) => {
					return true;
				});
			return serviceRequest;
		}
	}
}
