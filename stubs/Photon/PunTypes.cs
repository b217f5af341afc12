// Stand-ins for the PUN 1.x (Photon Unity Networking) types that the game names only as AOT compiler hints.
public enum PhotonNetworkingMessage { }

public enum PhotonTargets { }

public enum PhotonLogLevel { }

public enum LobbyType : byte { }

public enum CloudRegionCode { }

[System.Flags]
public enum CloudRegionFlag { }

public enum ServerConnection { }

public enum ConnectionState { }

public enum PeerState { }

public enum DisconnectCause { }

public enum JoinType { }

public enum ViewSynchronization { }

public enum OnSerializeTransform { }

public enum OnSerializeRigidBody { }

public enum OwnershipOption { }

public class PunTeams
{
	public enum Team : byte { }
}

public class ServerSettings
{
	public enum HostingOption { }
}
