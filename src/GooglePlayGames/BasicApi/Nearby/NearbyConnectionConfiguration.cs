/*
 * Holds the settings for starting nearby connections: an InitializationStatus callback and a local
 * client id, both exposed read-only.
 */
using System;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Configuration used to initialize nearby connections.
    /// </summary>
    public partial struct NearbyConnectionConfiguration
    {
        public NearbyConnectionConfiguration(Action<InitializationStatus> callback, long localClientId)
        {
            // Only the callback goes through Misc.CheckNotNull; the id is stored unchecked, so
            // zero or negative values pass.
            mInitializationCallback = Misc.CheckNotNull(callback);
            mLocalClientId = localClientId;
        }

        public long LocalClientId
        {
            get { return mLocalClientId; }
        }

        public Action<InitializationStatus> InitializationCallback
        {
            get { return mInitializationCallback; }
        }
    }
}
