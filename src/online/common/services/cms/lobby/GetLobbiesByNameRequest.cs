/*
 * Authenticated POST to /cms/lobbies asking for lobbies by name.
 */
namespace online.common.services.cms.lobby
{
	[RhRoute("/cms/lobbies", "POST")]
	[RhAuthenticated]
	public class GetLobbiesByNameRequest
	{
		public string[] names { get; set; }
	}
}
