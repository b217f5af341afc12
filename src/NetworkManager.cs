using UnityEngine;

// Class: NetworkManager
//
// Whether the device has a network, and the name of the online tuning text in its bundle.
//
public static class NetworkManager
{
	public const string ONLINE_TUNING_TEXT_ASSET_NAME = "online_tuning";

	public static bool isConnected
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
}
