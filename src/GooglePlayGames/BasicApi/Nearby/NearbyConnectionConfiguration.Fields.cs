/*
 * Holds a nearby configuration's initialisation callback and local client id, both fixed once set.
 */
using System;

namespace GooglePlayGames.BasicApi.Nearby
{
    public partial struct NearbyConnectionConfiguration
    {
        private readonly Action<InitializationStatus> mInitializationCallback;
        private readonly long mLocalClientId;
    }
}
