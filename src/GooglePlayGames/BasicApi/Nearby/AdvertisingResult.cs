/*
 * Holds the outcome of an advertising request, a response status and a local endpoint name, with
 * the name passed through Misc.CheckNotNull when constructed.
 */
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Result of an advertising request.
    /// </summary>
    public partial struct AdvertisingResult
    {
        public AdvertisingResult(ResponseStatus status, string localEndpointName)
        {
            mStatus = status;
            mLocalEndpointName = Misc.CheckNotNull(localEndpointName);
        }

        public bool Succeeded
        {
            // True only for ResponseStatus.Success, so every other status reads as a failure.
            get { return mStatus == ResponseStatus.Success; }
        }

        public ResponseStatus Status
        {
            get { return mStatus; }
        }

        public string LocalEndpointName
        {
            get { return mLocalEndpointName; }
        }
    }
}
