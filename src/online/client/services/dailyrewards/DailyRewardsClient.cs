using System;
using System.Collections.Generic;
using System.Text;
using online.client.bootstrap;
using online.client.cache;
using online.client.dateTimeProvider;
using online.client.services.itemtx;
using online.client.services.iap;
using online.common;
using online.common.services.dailyrewards;
using online.common.services.iap;
using online.common.services.itemtx;
using online.common.services.rewardtable;

namespace online.client.services.dailyrewards
{
	/**
		*Client that accesses Daily Rewards features on server. 
		* 
		 * This API is designed such that the caller can determine the current time.
		 * This is useful for testing and simulation (eg. to simulate 
		 * day boundaries in the daily rewards logic). 
		 * 
		 * Production code might seldom need to pass the time into <code>Start()</code>.
		 */
	public class DailyRewardsClient : AbstractServiceClient, IDailyRewardsClient
	{
		private readonly ItemTxClient _itemTxClient = null;
		private readonly IapClient _iapClient = null;
		private readonly ClientCache _persistentCache = null;

		public readonly DailyRewardsCache cache = new DailyRewardsCache();

		public DailyRewardsClient(RequestFactory requestFactory, ItemTxClient itemTxClient = null, IapClient iapClient = null, ClientCache clientCache = null)
			: base(requestFactory)
		{
			_itemTxClient = itemTxClient;
			_iapClient = iapClient;
			_persistentCache = clientCache;
		}


		private readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0); // Unix epoch


		/// <summary>
		/// Request to start daily rewards. This is a convenience API that implements the default
		/// mechanism for requesting the local time.
		/// 
		/// This request is used to start the daily rewards feature,
		/// and also records how many friends the user has with the app
		/// installed (for later use in calculating lapsed rewards.)
		/// 
		/// If the server cannot determine the number of friends
		/// (eg. after an app reinstall) then the passed-in <code>friendCount</code> is used instead.
		/// 
		/// Note, this overloaded method (overloaded without dateProvider) uses the system's default DateTimeProvider
		/// </summary>
		public IServiceRequest<StartDailyRewardsResponse> Start(int friendCount = 0, IDateTimeProvider dateProvider = null, string policyName = "default")
		{
			dateProvider = dateProvider ?? new DateTimeProvider();
			var reqDTO = BuildStartRequestDTO(friendCount, dateProvider, policyName);

			return CreatePostServiceRequest<StartDailyRewardsRequest, StartDailyRewardsResponse>()
				.WithPostBody(reqDTO)
				.WithSuccessHandler(HandleDailyRewardsResponse)

				// cache the server response
				.WithSuccessHandler(UpdateLocalCache)
				.WithSuccessHandler(cache.InitializeCache);
		}

		public void Start(StartDailyRewardsResponse resp)
		{
			UpdateLocalCache(resp);
			cache.InitializeCache(resp);
		}

		private void UpdateLocalCache(StartDailyRewardsResponse resp)
		{
			if (resp == null || _persistentCache == null)
			{
				return;
			}
			_persistentCache.SaveObjectArray<DRPolicyDTO>(RequestTypes.DR_POLICIES, resp.cacheUpdateData.policies);
			_persistentCache.SaveObjectArray<DRFriendBonusDTO>(RequestTypes.DR_FRIEND_BONUSES, resp.cacheUpdateData.friendBonuses);
			_persistentCache.SaveObjectArray<DRDayOfWeekDTO>(RequestTypes.DR_DAYOFWEEK, resp.cacheUpdateData.dayOfWeekData);
			_persistentCache.SaveObjectArray<DRSequenceDTO>(RequestTypes.DR_SEQUENCES, resp.cacheUpdateData.sequenceData);
			_persistentCache.SaveObjectArray(RequestTypes.DR_REWARD_TABLE_ENTRIES, resp.cacheUpdateData.rewardTableEntries);
			_persistentCache.SaveCacheHash(resp.cacheHash);

			resp.cacheUpdateData.policies = resp.cacheUpdateData.policies ?? _persistentCache.LoadObjectArray<DRPolicyDTO>(RequestTypes.DR_POLICIES);
			resp.cacheUpdateData.friendBonuses = resp.cacheUpdateData.friendBonuses ?? _persistentCache.LoadObjectArray<DRFriendBonusDTO>(RequestTypes.DR_FRIEND_BONUSES);
			resp.cacheUpdateData.dayOfWeekData = resp.cacheUpdateData.dayOfWeekData ?? _persistentCache.LoadObjectArray<DRDayOfWeekDTO>(RequestTypes.DR_DAYOFWEEK);
			resp.cacheUpdateData.sequenceData = resp.cacheUpdateData.sequenceData ?? _persistentCache.LoadObjectArray<DRSequenceDTO>(RequestTypes.DR_SEQUENCES);
			resp.cacheUpdateData.rewardTableEntries = resp.cacheUpdateData.rewardTableEntries ?? _persistentCache.LoadObjectArray<RewardTableEntryDTO>(RequestTypes.DR_REWARD_TABLE_ENTRIES);						
		}


		/// <summary>
		/// This overloaded method is used by the AbstractServiceClient chain of methods to   
		/// build the request body.
		/// </summary>
		public StartDailyRewardsRequest BuildStartRequestDTO(int friendCount, IDateTimeProvider dateTimeProvider = null, string policyName = "default")
		{
			dateTimeProvider = dateTimeProvider ?? new DateTimeProvider();
			var reqDTO = new StartDailyRewardsRequest
			{
				loginLocalTime = dateTimeProvider.LocalNow(),
				friendCount = ObfuscateFriendCount(friendCount, dateTimeProvider),
				policyName = policyName,
				cacheHash = (_persistentCache == null || _persistentCache.LoadCacheHash() == null) ? new Dictionary<string, string>() : _persistentCache.LoadCacheHash(),
			};
			return reqDTO;
		}

		public IServiceRequest<DontRepairStreakResponse> DontRepairStreak(int friendCount = 0, IDateTimeProvider dateTimeProvider = null)
		{
			dateTimeProvider = dateTimeProvider ?? new DateTimeProvider();
			DateTime localNow = dateTimeProvider.LocalNow();
			var requestDTO = new DontRepairStreakRequest
			{
				loginLocalTime = localNow,
				friendCount = ObfuscateFriendCount(friendCount, dateTimeProvider)
			};

			return CreatePostServiceRequest<DontRepairStreakRequest, DontRepairStreakResponse>()
					.WithPostBody(requestDTO)
					.WithSuccessHandler(HandleDailyRewardsResponse); // update the cache
		}

		public IServiceRequest<RepairStreakByItemTxResponse> RepairStreakUsingItemTx(int friendCount = 0, IDateTimeProvider dateProvider = null)
		{
			dateProvider = dateProvider ?? new DateTimeProvider();
			var localNow = dateProvider.LocalNow();
			var requestDTO = new RepairStreakByItemTxRequest
			{
				loginLocalTime = localNow,
				friendCount = ObfuscateFriendCount(friendCount, dateProvider)
			};

			return CreatePostServiceRequest<RepairStreakByItemTxRequest, RepairStreakByItemTxResponse>()
					.WithPostBody(requestDTO)
					.WithSuccessHandler(HandleDailyRewardsResponse);
		}

		public IServiceRequest<RepairStreakByWatchAdResponse> RepairStreakByWatchAd(PurchaseClientType provider, string wadPayload, int friendCount = 0, IDateTimeProvider dateProvider = null)
		{
			dateProvider = dateProvider ?? new DateTimeProvider();
			var localNow = dateProvider.LocalNow();
			// to prevent spoofing, the server verifies the wadPayload from the client,
			// calculate a signature with our keys to forward to the server
			var verifiablePayload = SignWatchAdPayload(provider, wadPayload);

			var requestDTO = new RepairStreakByWatchAdRequest
			{
				provider = provider,
				wadPayload = verifiablePayload,
				loginLocalTime = localNow,
				friendCount = ObfuscateFriendCount(friendCount, dateProvider)
			};

			return CreatePostServiceRequest<RepairStreakByWatchAdRequest, RepairStreakByWatchAdResponse>()
					.WithPostBody(requestDTO)
					.WithSuccessHandler(HandleDailyRewardsResponse)
					.WithSuccessHandler(
					(resp) =>
					{
						UpdateUntrustedInfo(resp.purchase);
					});
		}

		public IServiceRequest<WatchAdBonusResponse> WatchAdForBonus(PurchaseClientType provider, string wadPayload, int friendCount = 0, IDateTimeProvider dateProvider = null)
		{
			dateProvider = dateProvider ?? new DateTimeProvider();
			var localNow = dateProvider.LocalNow();
			// to prevent spoofing, the server verifies the wadPayload from the client,
			// calculate a signature with our keys to forward to the server
			var verifiablePayload = SignWatchAdPayload(provider, wadPayload);

			var requestDTO = new WatchAdBonusRequest
			{
				provider = provider,
				wadPayload = verifiablePayload,
				loginLocalTime = localNow,
				friendCount = ObfuscateFriendCount(friendCount, dateProvider)
			};

			return CreatePostServiceRequest<WatchAdBonusRequest, WatchAdBonusResponse>()
					.WithPostBody(requestDTO)
					.WithSuccessHandler(HandleDailyRewardsResponse)
					.WithSuccessHandler(
					(resp) =>
					{
						UpdateUntrustedInfo(resp.purchase);
					});
		}

		/// <summary>
		/// Handle the delivery of coding versions, 
		/// and automatically forward the response to the local deprecated item caches.
		/// </summary>
		/// <param name="resp"></param>
		protected void HandleDailyRewardsResponse(DailyRewardsBaseResponse resp)
		{
			if (resp != null)
			{
				// update with any coding versions of item information
				cache.UpdateCache(resp);

				// push out coding versions of data to conform to old client system
                if (_itemTxClient != null && resp.txOutputs != null)
                {
					foreach (var output in resp.txOutputs)
					{
						_itemTxClient.UpdateUserCache(output);
					}
				}
			}
		}

		/// <summary>
		/// To prevent casual hacking, we obfuscate the Friend count protocol to 
		/// prevent a player form arbitrarily setting a friend count.
		/// </summary>
		private ObfuscatedFriendCount ObfuscateFriendCount(int friendCount, IDateTimeProvider dateTimeProvider)
		{
			var algo = Convert.ToUInt64(requestFactory.authenticator.userId);
			var now = (uint)((dateTimeProvider.UtcNow() - _epoch).TotalSeconds + 0.5); // uses secs so it won't use coding bytes...
			var crc = (uint)(now ^ algo);
			var payload = (uint)friendCount ^ crc;
			var obj = new ObfuscatedFriendCount
			{
				crc = crc,
				payload = payload,
				signature = (((ulong)crc) << 32) | payload
			};
			return obj;
		}


		private void UpdateUntrustedInfo(PurchaseResult result)
		{
            if (_iapClient == null
                || result == null
                || result.result != RequestTypes.OK)
			{
				return;
			}

			// set state in IapClient to prevent sending another request
			// for validation. Save to player_prefs for persistence
			// between sessions
			var parts = result.remoteServerResponse.Split('.');
			if (parts.Length != 2)
			{
				return;
			}
			var expiration = Convert.ToInt32(parts[0]);
			_iapClient.UpdateUntrustedInfo(parts[1], expiration);
		}


		/// <summary>
		/// The boolean client isn't very trusting. We can make these ad bonus
		/// requests more trustworthy and robust by passing a verifiable message 
		/// with the provider's message in it.
		/// </summary>
		private string SignWatchAdPayload(PurchaseClientType provider, string wadToken)
		{
			var dataString = Json.ToJson(new Dictionary<string, string>
			{
				{ JSON.TYPE, provider.ToString()},
				{ JSON.PAYLOAD, wadToken},
				{ JSON.NONCE, _iapClient.DataNonce.ToString()}
			});

			byte[] secretBytes = Convert.FromBase64String(_iapClient.SECRET);
			try
			{
				byte[] dataSecretBytes = Convert.FromBase64String(_iapClient.DataSecret);
				var minSec = dataSecretBytes.Length < secretBytes.Length ? dataSecretBytes.Length : secretBytes.Length;
				byte[] key = new byte[minSec];
				for (int i = 0; i < minSec; ++i)
				{
					key[i] = (byte)(secretBytes[i] ^ dataSecretBytes[i]);
				}
				var key64 = Convert.ToBase64String(key);
				var buf = new StringBuilder((key64.Length + 10));
				buf.Append(key64);
				buf.Append(dataString);
				var encoded = Encoding.UTF8.GetBytes(buf.ToString());
				var hashed = HashFns.Sha1Hash(encoded);
				var hashed64 = Convert.ToBase64String(hashed);

				buf.Length = 0;
				buf.Append(hashed64);
				buf.Append(JSON.TOKEN);
				buf.Append(dataString);

				return buf.ToString();
			}
			catch (FormatException e)
			{
				Console.WriteLine(e.Message);
				return string.Empty;
			}
		}
	}
}
