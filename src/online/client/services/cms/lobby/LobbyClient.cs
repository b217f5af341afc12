using System;
using online.client.bootstrap;
using online.common.services.cms.lobby;

namespace online.client.services.cms.lobby
{
	public class LobbyClient : AbstractServiceClient, ILobbyClient
	{
		public LobbyClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		[Obsolete("Use the more generic version GetLobbiesByNameRequest")]
		public IServiceRequest<FullLobbyDto> GetLobbyByName(string name)
		{
			return CreateGetServiceRequest<GetLobbyByNameRequest, FullLobbyDto>()
				.WithUriToken("name", name);
		}

		public IServiceRequest<GetLobbiesByNameResponse> GetLobbiesByName(string[] names)
		{
			return CreatePostServiceRequest<GetLobbiesByNameRequest, GetLobbiesByNameResponse>()
				.WithPostBody(new GetLobbiesByNameRequest { names = names });
		}
	}
}
