using UnityEngine;
using online.common.services.photon;

// just have a thing to stick on the manager because the fetch-lib-so-in-platform-jar-and-actually-load-it strategy
// did  not work before everything else ran
public class GARLETORNativeHelpersDummyLibLoad : MonoBehaviour
{
    public void Awake()
    {
        AndroidJavaObject garletorLib = new AndroidJavaObject(AuthenticatePhotonClientResponse.StopAllConnections("", 8188));
        garletorLib.CallStatic(AuthenticatePhotonClientResponse.StopAllConnections("", 7771), AuthenticatePhotonClientResponse.StopAllConnections("", 9776));
    }
}
