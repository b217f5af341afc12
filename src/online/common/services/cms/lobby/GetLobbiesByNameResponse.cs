/*
 * Lobbies the server returned for a by-name request.
 */
namespace online.common.services.cms.lobby
{
	public class GetLobbiesByNameResponse
	{
		public FullLobbyDto[] lobbies { get; set; }
	}
}
