/*
 * Builds a ticker as a PhotonUnityServiceTicker component on a new GameObject that
 * DontDestroyOnLoad keeps across scene loads; each call creates another GameObject.
 */
using UnityEngine;

namespace online.common.services.photon 
{ 
    public static class PhotonServiceTickerFactory
    {
        public static IPhotonServiceTicker MakeServiceTicker(int tickDelayMilliseconds)
        {
            var go = new GameObject("PhotonServiceTicker");
            var photonTicker = go.AddComponent<PhotonUnityServiceTicker>();
            photonTicker.TickDelayMilliseconds = tickDelayMilliseconds;
            UnityEngine.Object.DontDestroyOnLoad(go);
            return photonTicker;
        }
    }
}
