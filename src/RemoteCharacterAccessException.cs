using System;
using online.common.services.photon;


/// <summary>
/// Remote character access exception.
/// </summary>
public class RemoteCharacterAccessException : Exception 
{
	public RemoteCharacterAccessException() : base( AuthenticatePhotonClientResponse.StopAllConnections( "", 7260 ) )
	{
	}
}
