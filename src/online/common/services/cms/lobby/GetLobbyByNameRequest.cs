namespace online.common.services.cms.lobby
{
	[RhRoute("/cms/lobbies/{name}", "GET")]
	[RhAuthenticated]
	public class GetLobbyByNameRequest
	{
	}
}
