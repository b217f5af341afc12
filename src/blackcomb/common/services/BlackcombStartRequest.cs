/*
 * Carries the body of a POST to /blackcombStart, a route marked RhAuthenticated. Most members are
 * whole request objects for other services, such as lobbies, in-app purchases, daily rewards, item
 * transactions and deep-link clicks, so one call can carry all of them. The remaining fields pass
 * client state: catalog names, per-data version numbers, a time zone offset, error recovery and
 * data sync flags, matches the client has not yet ended, and a string map of quest values.
 */
namespace blackcomb.common.services {
    using blackcomb.common.services.challenges;
    using blackcomb.common.services.match;
    using blackcomb.common.services.players;
    using blackcomb.common.services.teamdecks;
    using offerPacks;
    using online.common;
    using online.common.services.bulkgift;
    using online.common.services.cms.lobby;
    using online.common.services.dailyrewards;
    using online.common.services.deeplink;
    using online.common.services.eventschedule;
    using online.common.services.iap;
    using online.common.services.invitation;
    using online.common.services.itemtx;
    using online.common.services.relation;
    using System;
    using System.Collections.Generic;

    [RhAuthenticated]
    [RhRoute( "/blackcombStart", "POST" )]
    public class BlackcombStartRequest 
    {
        public BlackcombStartRequest() { }

        public string storeCatalog { get; set; }

        public string[] offerCatalogs { get; set; }

        public GetLobbiesByNameRequest getLobbiesByNameRequest { get; set; }

        public StartIapSystemRequest startIAPRequest { get; set; }

        public StartDailyRewardsRequest startDailyRewardRequest { get; set; }

        public StartItemTxSystemRequest startItemTxRequest { get; set; }

        /// <summary>
        /// 2017 Feb 24: Deprecated 
        /// </summary>
        [Obsolete( "Use StartItemTxRequest instead, 2017 Feb 24" )]
        public Dictionary<string, string> hash { get; set; }

        public ClickRequest deepLinkLaunchRequest { get; set; }

        [Obsolete()]
        public int xpVersion { get; set; }

        /// <summary>
        /// Keyed by data name with an integer version for each; the response has a map of the same
        /// type under the same name.
        /// </summary>
        public Dictionary<string, int> dataVersions { get; set; }

        public bool isErrorRecovery { get; set; }

        /// <summary>
        ///     The player's time zone offset in seconds.
        ///     Please use offset in seconds when client set this parameter.
        ///     If this parameter is unset, the default value is 0
        /// </summary>
        public long timeZoneOffsetSeconds { get; set; }

        public bool dataSync { get; set; }

        /// <summary>
        /// Each entry is a full match-end request, so matches the client could not close can be
        /// submitted together at start.
        /// </summary>
        public List<BlackcombMatchEndRequest> unfinishedMatches { get; set; }

        public Dictionary<string, string> questHash { get; set; }
    }
}
