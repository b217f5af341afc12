/*
 * Posts relation requests. RemoveRelation wraps each id in its own remove request, sends them all
 * in one post and passes the returned player to the player client. GetRecommendFriends sends an
 * empty request and leaves the response to the caller.
 */
using System.Collections.Generic;
using blackcomb.client;
using online.client.bootstrap;
using online.common.services.relation;


namespace blackcomb.common.services.relation {
	public class BlackcombRelationClient : AbstractServiceClient {
		private BlackcombPlayerClient _playerClient;

		public BlackcombRelationClient( RequestFactory requestFactory, BlackcombPlayerClient playerClient )
				: base( requestFactory ) {
			_playerClient = playerClient;
		}


		public IServiceRequest<BlackcombRemoveRelationResponse> RemoveRelation( long[] relationIds ) {
			var removeReqs = new List<RelationRemoveRequest>();
			// An empty array still sends a request with no entries; a null array throws here.
			foreach ( long id in relationIds ) {
				removeReqs.Add( new RelationRemoveRequest { id = id } );
			}

			var req = new BlackcombRemoveRelationRequest { removeRequests = removeReqs.ToArray() };
			return CreatePostServiceRequest<BlackcombRemoveRelationRequest, BlackcombRemoveRelationResponse>()
					.WithPostBody( req )
					.WithSuccessHandler( ( resp ) => {
										_playerClient.Update( resp.player );
									}
						);
		}


		public IServiceRequest<BlackcombRecommendedFriendsResponse> GetRecommendFriends() {
			var req = new BlackcombRecommendedFriendsRequest();
			return CreatePostServiceRequest<BlackcombRecommendedFriendsRequest, BlackcombRecommendedFriendsResponse>()
					.WithPostBody( req );
		}
	}
}
