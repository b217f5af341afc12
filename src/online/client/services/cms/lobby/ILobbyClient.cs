/*
 * Lobby service requests that fetch lobbies by name.
 */
using System;
using online.client.bootstrap;

using online.common.services.cms.lobby;

namespace online.client.services.cms.lobby {

  /// <summary>
  /// Lobby Service API.
  /// </summary>
  public interface ILobbyClient {
    /// <summary>
    /// Marked Obsolete, so callers get a compile warning; GetLobbiesByName covers several names in
    /// one request.
    /// </summary>
    [Obsolete("Use the more generic version GetLobbiesByNameRequest")]
    IServiceRequest<FullLobbyDto> GetLobbyByName (string name);
    IServiceRequest<GetLobbiesByNameResponse> GetLobbiesByName (string[] names);
  }
}
