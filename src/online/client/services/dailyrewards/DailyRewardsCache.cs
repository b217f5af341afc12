/*
 * Keeps the daily-rewards data from the server's replies. A start reply supplies the policy
 * tables, sequences, friend bonuses and reward table entries; every reply supplies the user's
 * state and last reward. Each table is replaced only when the reply carries it. Sequence and
 * friend-bonus lookups fall back to base versions, 1 or lower, when the requested version has no
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using online.common.services.dailyrewards;
using online.common.services.rewardtable;

namespace online.client.services.dailyrewards
{
	/// <summary>
	/// The daily-rewards tables and the user's login streak, as last sent by the server.
	/// </summary>
	public class DailyRewardsCache
	{
		public DRUserStateDTO UserState = new DRUserStateDTO();
		public long? DrRewardTableEntryId;
		public bool rewardWasCollected;
		public readonly List<DRPolicyDTO> policies = new List<DRPolicyDTO>();
		public readonly List<DRDayOfWeekDTO> dayOfWeekData = new List<DRDayOfWeekDTO>();
		public readonly List<DRSequenceDTO> sequences = new List<DRSequenceDTO>();
		public readonly List<DRFriendBonusDTO> friendBonuses = new List<DRFriendBonusDTO>();
		/// <summary>
		/// Entries are grouped by their reward table id, in the order the server sent them.
		/// </summary>
		public readonly Dictionary<long, List<RewardTableEntryDTO>> rewardTableEntriesByTable = new Dictionary<long, List<RewardTableEntryDTO>>();

		public void InitializeCache(StartDailyRewardsResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			// Without cache data, only the user-state part is applied.
			DRCacheUpdateData data = resp.cacheUpdateData;
			if (data != null)
			{
				Replace(policies, data.policies);
				Replace(dayOfWeekData, data.dayOfWeekData);
				Replace(sequences, data.sequenceData);
				Replace(friendBonuses, data.friendBonuses);
				if (data.rewardTableEntries != null)
				{
					// Rebuilt from scratch when sent, so tables missing from the reply are
					// dropped.
					rewardTableEntriesByTable.Clear();
					foreach (RewardTableEntryDTO entry in data.rewardTableEntries)
					{
						List<RewardTableEntryDTO> entries;
						if (!rewardTableEntriesByTable.TryGetValue(entry.rewardTable_id, out entries))
						{
							rewardTableEntriesByTable[entry.rewardTable_id] = entries = new List<RewardTableEntryDTO>();
						}
						entries.Add(entry);
					}
				}
			}
			UpdateCache(resp);
		}

		private static void Replace<T>(List<T> list, T[] items)
		{
			if (items != null)
			{
				list.Clear();
				list.AddRange(items);
			}
		}

		public void UpdateCache(DailyRewardsBaseResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			if (resp.userState != null)
			{
				// A reply without user state keeps the last one.
				UserState = resp.userState;
			}
			// Always overwritten, so a reply without an entry id sets it back to null.
			DrRewardTableEntryId = resp.drRewardTableEntryId;
			// True only when this reply paid out at least one transaction output.
			rewardWasCollected = resp.txOutputs != null && resp.txOutputs.Length > 0;
		}

		public IEnumerable<DRSequenceDTO> GetAllSequencesForPolicy(long policyId)
		{
			return sequences.Where(s => s.policy_id == policyId);
		}

		/// <summary>
		/// The sequence of the user's policy for a streak length, of the given version (or the
		/// base version when there is none of it).
		/// </summary>
		public DRSequenceDTO GetDrSequenceDto(int streakSequence, int version)
		{
			// Example: for policy 5, streak 3 and version 2, a version-2 row wins. Failing that,
			// the row of version 1 or lower with the lowest rewardNumber is used; the result is
			// null when neither exists.
			List<DRSequenceDTO> candidates = GetAllSequencesForPolicy(UserState.policy_id).Where(s => s.streakSequence == streakSequence).ToList();
			return candidates.FirstOrDefault(s => s.version == version)
				?? candidates.Where(s => s.version <= 1).OrderBy(s => s.rewardNumber).FirstOrDefault();
		}

		public DRSequenceDTO GetDrSequenceDto(int streakSequence, int rewardNumber, long sequenceId)
		{
			// Falls back to any row with the id when the streak or reward number doesn't match.
			return sequences.FirstOrDefault(s => s.id == sequenceId && s.streakSequence == streakSequence && s.rewardNumber == rewardNumber)
				?? sequences.FirstOrDefault(s => s.id == sequenceId);
		}

		public IEnumerable<DRFriendBonusDTO> GetFriendBonusesForVersion(int version)
		{
			List<DRFriendBonusDTO> ofVersion = friendBonuses.Where(b => b.version == version).ToList();
			// Example: with no rows of version 3, every bonus of version 1 or lower is returned.
			return ofVersion.Count > 0 ? ofVersion : friendBonuses.Where(b => b.version <= 1).ToList();
		}
	}
}
