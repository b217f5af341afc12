/*
 * Holds an advertising result's status and local endpoint name, both fixed once set.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public partial struct AdvertisingResult
    {
        private readonly ResponseStatus mStatus;
        private readonly string mLocalEndpointName;
    }
}
