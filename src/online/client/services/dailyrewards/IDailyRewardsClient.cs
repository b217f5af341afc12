using online.client.bootstrap;
using online.common.services.dailyrewards;
using online.client.dateTimeProvider;

namespace online.client.services.dailyrewards
{
    /// <summary>
    /// Starts the daily rewards cycle making two calls to the server.
    /// One call is to get the daily rewards loot table.
    /// The other call is to get the sequence loot for the current cycle.
    /// </summary>
    public interface IDailyRewardsClient
    {
        /// <summary>
        /// Starts the daily rewards cycle requiring two server calls.
        /// One call is to get the daily rewards loot table.
        /// The other call is to get the sequence loot for the current cycle.
        /// If successful the cached data gets replaced and the user then gets
        /// displayed with the new cycle.  
        /// </summary>
        IServiceRequest<StartDailyRewardsResponse> Start(int friendCount = 0, IDateTimeProvider dateProvider = null, string policyName = "default");


        /// <summary>
        /// This version takes in a server response directly from a loot and will build the 
        /// caches.
        /// </summary>
        /// <param name="resp"></param>
        void Start(StartDailyRewardsResponse resp);

        /// <summary>
        /// Same parameters as Start except that friendCount has no default here, while Start
        /// defaults it to 0. policyName defaults to "default" in both, and a null IDateTimeProvider
        /// is allowed by default. Returns the request DTO rather than an IServiceRequest.
        /// </summary>
        StartDailyRewardsRequest BuildStartRequestDTO(int friendCount, IDateTimeProvider dateTimeProvider = null, string policyName = "default");

        /// <summary>
        /// Acknowledge the broken streak.
        /// </summary>
        /// <returns></returns>
        IServiceRequest<DontRepairStreakResponse> DontRepairStreak(int friendCount = 0, IDateTimeProvider dateTimeProvider = null);


        /// <summary>
        /// Use the valid ItemDef id in the metadata to get the corresponding itemDef and do the RepairStreak Tx.
        /// </summary>
        /// <returns></returns>
        IServiceRequest<RepairStreakByItemTxResponse> RepairStreakUsingItemTx(int friendCount = 0, IDateTimeProvider dateProvider = null);
    }
}
