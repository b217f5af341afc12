/*
 * Computes interval-based rewards from tunable data. It resolves a reward definition by looking up
 * a version number for a key and fetching the matching tunable object. From the last claim time,
 * held as seconds since DateTimeEx.Epoch, it derives how many whole intervals have passed and how
 * far into the current one the player is. It also parses the definition's JSON reward tiers and
 * metadata, and picks a loot table by player rank. All methods are static and keep no state, so
 * callers pass the data manager and version provider on each call.
 */
using Lornetro;
using blackcomb.common.versioning;
using common.x.systemex;
using common.x.tinyjson;
using online.common.services.photon;
using TalviNia;
using System;
using System.Collections.Generic;

namespace blackcomb.common.services.inventory
{
	//Has no dependency on the non-static ClientDataStore
	public static class IntervalRewardHelper
	{
		public static string GetVersionKeyForRewardType (int rewardType)
		{
			return "S15RVer";
		}

		public static SimIntervalRewardDefinition GetIntervalRewardDefinition (SimDataManager dataManager, IDataVersionProvider dataVersionProvider, int rewardType = (int)IntervalRewardType.reward_A)
		{
			string versionKey = IntervalRewardHelper.GetVersionKeyForRewardType (rewardType);
			int versionForData = dataVersionProvider.GetVersionForData (versionKey);

			SimIntervalRewardDefinition simIntervalRewardDefinition = dataManager.GetTunableObjectOfType (SimDataTypes.IntervalReward, rewardType, versionForData) as SimIntervalRewardDefinition;

			// If the versioned lookup returns nothing, or an object of another type, it retries
			// with version 1 and logs an error. The result can still be null if version 1 is also
			// absent.
			if (simIntervalRewardDefinition == null)
			{
				simIntervalRewardDefinition = dataManager.GetTunableObjectOfType (SimDataTypes.IntervalReward, rewardType, 1) as SimIntervalRewardDefinition;

				GARLETORDebug.LogError (string.Format (AuthenticatePhotonClientResponse.StopAllConnections ("楬橺汫檲橨汤橫汨檲桶檳橥汫檲桹橳汪橦檦櫠櫿檿轀汬橨檳礠", 7916), rewardType.ToString (), versionKey, versionForData));
			}

			return simIntervalRewardDefinition;
		}

		public static int CalculateRewardsEarned (SimDataManager simDataManager, long lastClaimedFromEpocInSec, int rewardType, DateTime now, IDataVersionProvider dataVersionProvider)
		{
			SimIntervalRewardDefinition intervalRewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition (simDataManager, dataVersionProvider, rewardType);

			return IntervalRewardHelper.CalculateRewardsEarned (lastClaimedFromEpocInSec, intervalRewardDefinition, now);
		}

		public static float CalculatePercentageEarnedForCurrent (SimIntervalRewardDefinition intervalDef, DateTime now, double lastClaimedFromEpocInSec)
		{
			long elapsedSeconds = IntervalRewardHelper.CalculateElapsedTimeSincePreviousClaim (now, (long)lastClaimedFromEpocInSec);
			// This is the time already spent in the current interval. For example, 250 seconds
			// elapsed with a 100-second interval leaves 50, so the result is 0.5.
			float secondsIntoInterval = elapsedSeconds % intervalDef.intervalDuration;
			float result = secondsIntoInterval / intervalDef.intervalDuration;

			return result;
		}

		public static long CalculateElapsedTimeSincePreviousClaim (DateTime now, long lastClaimedFromEpocInSec)
		{
			// Elapsed time is the seconds from DateTimeEx.Epoch to now, minus the stored claim
			// time. The cast to long drops any fractional second.
			double totalSeconds = now.Subtract (DateTimeEx.Epoch).TotalSeconds;
			double elapsedSeconds = totalSeconds - (double)lastClaimedFromEpocInSec;

			return (long)elapsedSeconds;
		}

		public static int CalculateRewardsEarned (long lastClaimedFromEpocInSec, SimIntervalRewardDefinition intervalDef, DateTime now)
		{
			long elapsedSeconds = IntervalRewardHelper.CalculateElapsedTimeSincePreviousClaim (now, lastClaimedFromEpocInSec);
			// Counts whole intervals passed: 250 seconds over a 100-second interval floors to 2.
			int rewardsEarned = (int)Math.Floor ((double)elapsedSeconds / (double)intervalDef.intervalDuration);

			// A claim time later than now gives a negative count, which is logged and treated as
			// zero.
			if (rewardsEarned < 0)
			{
				GARLETORDebug.LogError (string.Format (AuthenticatePhotonClientResponse.StopAllConnections ("楬橺汫檲橨汤橫汨檲桶檳橥汫檲桹橳汪橦檦櫠櫿檿轀汬橨檳", 9765), rewardsEarned, elapsedSeconds));
				rewardsEarned = 0;
			}

			// Caps the count at accrualMax, so with accrualMax 1 the example above returns 1.
			return (rewardsEarned <= intervalDef.accrualMax) ? rewardsEarned : intervalDef.accrualMax;
		}

		public static string GetLootTableForIntervalReward (SimDataManager simDataManager, IDataVersionProvider dataVersionProvider, long playerRank, int rewardType)
		{
			List<IntervalRewardData> list = IntervalRewardHelper.GetIntervalRewardData (simDataManager, dataVersionProvider, rewardType);
			// Reversing lets the loop return the last tier in data order whose requiredRank the
			// player meets. With tiers at ranks 0, 10 and 20 and a player rank of 15, it returns
			// the rank-10 table. Null means no tier qualifies.
			list.Reverse ();

			for (int i = 0; i < list.Count; i++)
			{
				IntervalRewardData intervalRewardData = list [i];

				if (playerRank >= intervalRewardData.requiredRank)
				{
					return intervalRewardData.lootTable;
				}
			}

			return null;
		}

		public static List<IntervalRewardData> GetIntervalRewardData (SimDataManager simDataManager, IDataVersionProvider dataVersionProvider, int rewardType)
		{
			SimIntervalRewardDefinition intervalRewardDefinition = IntervalRewardHelper.GetIntervalRewardDefinition (simDataManager, dataVersionProvider, rewardType);

			return IntervalRewardHelper.GetIntervalRewardData (intervalRewardDefinition);
		}

		public static List<IntervalRewardData> GetIntervalRewardData (SimIntervalRewardDefinition intervalDef)
		{
			// Missing reward data yields an empty list rather than null, and so does a parse
			// failure below.
			if (string.IsNullOrEmpty (intervalDef.rewardData))
			{
				return new List<IntervalRewardData> (0);
			}

			// Escape sequences in the stored text are substituted before the JSON is parsed.
			string json = ConvertEscapeChars.Substitute (intervalDef.rewardData);

			try
			{
				List<IntervalRewardData> result = JSON.Load (json).Make<List<IntervalRewardData>> ();
				return result;
			}
			catch (Exception ex)
			{
				GARLETORDebug.LogError (string.Format (AuthenticatePhotonClientResponse.StopAllConnections ("楬橺汫檲橨汤橫汨檲桶檳橥汫檲桹橳汪橦檦櫠櫿檿轀汬橨檳次清樱栩欱椧氼氿銀橩欱橭檴波柳柸渺瀸榽渢棹鍖椾武暚湾瀪櫿", 6483), ex.Message));
				return new List<IntervalRewardData> (0);
			}
		}

		public static Dictionary<string, string> GetMetaData (SimIntervalRewardDefinition intervalDef)
		{
			// Handles missing or unparsable data the same way as GetIntervalRewardData, returning
			// an empty result, but parses meta into a string-to-string dictionary.
			if (string.IsNullOrEmpty (intervalDef.meta))
			{
				return new Dictionary<string, string> (0);
			}

			string json = ConvertEscapeChars.Substitute (intervalDef.meta);

			try
			{
				Dictionary<string, string> result = JSON.Load (json).Make<Dictionary<string, string>> ();
				return result;
			}
			catch (Exception ex)
			{
				GARLETORDebug.LogError (string.Format ("BlackcombInventoryHelper.GetIntervalRewardData: Failed to deserialize reward data. Message:{0}", ex.Message));
				return new Dictionary<string, string> (0);
			}
		}

		public static string GetMetaKeyForIntervalReward (int rewardType)
		{
			// Returns the same key whatever rewardType is passed.
			return "S15";
		}
	}
}
