/*
 * Builds the client's session start request and a separate daily-rewards request and posts them
 * through the base class's request factory. Start gathers the daily-rewards payload from
 * DailyRewardsClient and the hashes held by the inventory and quest caches. On success it records
 * the response and the local UTC time it arrived. BlackcombStartDailyRewards passes its response
 * to the daily-rewards client and then to the player client.
 */
using System;
using System.Collections.Generic;
using blackcomb.client;
using blackcomb.common.services.dailyRewards;
using blackcomb.common.services.tutorial;
using online.client.bootstrap;
using online.client.cache;
using online.client.dateTimeProvider;
using online.client.services.dailyrewards;
using online.common.services.iap;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using online.common.services.photon;
using online.client.services.healthcheck;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.services.match;

namespace blackcomb.client.services {
	/// <summary>
	/// Caller-filled inputs for Start; dateTimeProvider must be non-null because the success
	/// handler reads it, while serverDateTimeProvider and unfinishedMatches may be null.
	/// </summary>
	public class BlackcombStartRequestInput {
		public StartIapSystemRequest startIapReq;
		public int friendCount;
		[Obsolete] public int playerXpVersion;
		public Dictionary<String, int> dataVersions;
		public IDateTimeProvider dateTimeProvider;
		public IServerDateTimeProvider serverDateTimeProvider;
		public bool errorRecovery;
		public bool dataSync;
		public List<BlackcombMatchEndRequest> unfinishedMatches;
	}

	public class BlackcombServicesClient : AbstractServiceClient {
		#region Private

		private readonly DailyRewardsClient _dailyRewardsClient;
		private readonly BlackcombPlayerClient _playerClient;
		private readonly ClientCache _inventoryCache;
		private readonly ClientCache _questCache;

		#endregion


		public BlackcombServicesClient( RequestFactory requestFactory, DailyRewardsClient dailyRewardsClient, BlackcombPlayerClient playerClient, ClientCache inventoryCache, ClientCache questCache ) : base( requestFactory ) {
			_dailyRewardsClient = dailyRewardsClient;
			_playerClient = playerClient;
			_inventoryCache = inventoryCache;
			_questCache = questCache;
		}

		/// <summary>
		/// Local UTC time, from the input's provider, of the last successful Start; default
		/// DateTime until then.
		/// </summary>
		public DateTime LastSyncTime { get; private set; }
		public BlackcombStartResponse LastSyncResponse { get; private set; }

		public IServiceRequest<BlackcombStartResponse> Start( BlackcombStartRequestInput input )
		{
			// Init daily rewards request
			StartDailyRewardsRequest startDailyRewardsReq = _dailyRewardsClient.BuildStartRequestDTO( input.friendCount, input.dateTimeProvider );
			// A missing cache hash becomes an empty dictionary so the request always carries one;
			// the same inventory hash object is sent both as the item transaction hash and as the
			// top-level hash.
			Dictionary<string, string> boosterPackHash = _inventoryCache.LoadCacheHash() ?? new Dictionary<string, string>(0);
			Dictionary<string, string> questHash = _questCache.LoadCacheHash() ?? new Dictionary<string, string>(0);
			BlackcombStartRequest startReq = new BlackcombStartRequest(
			                                                           )
			                                                           {
				                                                           startIAPRequest = input.startIapReq,
				                                                           startDailyRewardRequest = startDailyRewardsReq,
				                                                           startItemTxRequest = new StartItemTxSystemRequest() { txHash = boosterPackHash },
				                                                           hash = boosterPackHash,
				                                                           dataVersions = input.dataVersions,
				                                                           isErrorRecovery = input.errorRecovery,
				                                                           // incase there is no server time use the local time.
				                                                           // The local time might not be accurate, but its better not to cause a crash
				                                                           timeZoneOffsetSeconds = input.serverDateTimeProvider != null ? input.serverDateTimeProvider.ProjectedServerTime.Value.Subtract( DateTime.UtcNow ).Seconds : 0,
				                                                           dataSync = input.dataSync,
				                                                           unfinishedMatches = input.unfinishedMatches ?? new List<BlackcombMatchEndRequest>(0),
				                                                           questHash = questHash
			                                                           };

			// The handler runs only on success, so LastSyncResponse and LastSyncTime keep their
			// earlier values after a failed request.
			return CreatePostServiceRequest<BlackcombStartRequest, BlackcombStartResponse>()
				.WithPostBody( startReq )
				.WithSuccessHandler( ( resp ) => {
										LastSyncResponse = resp;
										LastSyncTime = input.dateTimeProvider.UtcNow();
									}
				);
		}

		/// <summary>
		/// The optional arguments go to BuildStartRequestDTO unchanged, including a null date
		/// provider.
		/// </summary>
		public IServiceRequest<BlackcombDailyRewardsResponse> BlackcombStartDailyRewards(BlackcombTutorialDTO tutorialDTO, int friendCount = 0, IDateTimeProvider dateProvider = null, string policyName = "default")
		{
			StartDailyRewardsRequest startDailyRewardsReq = _dailyRewardsClient.BuildStartRequestDTO( friendCount, dateProvider, policyName );
			BlackcombDailyRewardsRequest blackcombdailyRewardsRequest = new BlackcombDailyRewardsRequest() {
				dailyRewardsRequest = startDailyRewardsReq,
				tutorialDTO = tutorialDTO
			};
			return CreatePostServiceRequest<BlackcombDailyRewardsRequest, BlackcombDailyRewardsResponse>()
				.WithPostBody( blackcombdailyRewardsRequest )
				.WithSuccessHandler( ( resp ) => {
										// Daily rewards are started before the player is updated,
										// both from the same response.
										_dailyRewardsClient.Start(resp.dailyRewardsResponse);
										_playerClient.Update(resp.player);
									}
				);
		}
	}
}
