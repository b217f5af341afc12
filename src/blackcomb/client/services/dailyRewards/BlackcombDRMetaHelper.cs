using System.Collections.Generic;
using System.Linq;
using online.client.services.dailyrewards;
using online.common.services.dailyrewards;

namespace blackcomb.client.services.dailyRewards
{
	public static class BlackcombDRMetaHelper
	{
		/// <summary>
		/// Gets the list of DR sequences sorted by their streak value. If a sequence has been collected, it uses that
        /// version of the sequence to let the player know which reward they selected when they collected it.
		/// </summary>
		/// <returns>The list of dr sequences.</returns>
		public static IEnumerable<DRSequenceDTO> GetListOfDrSequences(DailyRewardsCache drCache, IDictionary<string, string> meta, int version)
		{
			//get the sequences. One for each streak value
			var dictionary = new Dictionary<int, DRSequenceDTO>(24);
			IOrderedEnumerable<DRSequenceDTO> seq = drCache.GetAllSequencesForPolicy(drCache.UserState.policy_id).OrderBy(x=>x.version);
			
			// Iterate through the sorted sequences and found which one matches the current version
            // so that players don't see upcoming rewards for future sequences while they could change before they unlock
			foreach (var drSequenceDto in seq)
			{
				if (drSequenceDto.version <= 1 || drSequenceDto.version == version)
				{
					dictionary[drSequenceDto.streakSequence] = drSequenceDto;
				}
			}
			
			// Step through those collected sequences in the meta data. Those take priority, because that's the 
			// reward that the player selected when they collected it.
			List<DRSequenceDTO> collectedSeqs = GetCollectedDrSequences(drCache, meta);
			for (int i = 0; i < collectedSeqs.Count; ++i)
			{
				DRSequenceDTO drSeq = collectedSeqs[i];
				dictionary[drSeq.streakSequence] = drSeq;
			}
			
			return dictionary.Values;
		}
		
		/// <summary>
		/// Returns the list of DR sequences that the player has collected. The meta data is expected to be in the
        /// following format { "0":o, "1":o, ... } where o is a comma-separated string with two values e.g., "seqId,rewardNumber".
		/// </summary>
		/// <returns>The dr sequences.</returns>
		private static List<DRSequenceDTO> GetCollectedDrSequences(DailyRewardsCache drCache, IDictionary<string, string> meta)
		{
			// Step through sequences
			List<DRSequenceDTO> seqList = new List<DRSequenceDTO>();
			foreach (KeyValuePair<string, string> entry in meta)
			{
				// first level key is the streak index
				int streakIndex;
				if (!int.TryParse(entry.Key, out streakIndex))
				{
					continue;
				}

                string[] values = entry.Value.Split(','); 
                if (values.Length < 2)
                {
                    continue;
                }

                // sequence id
                long seqId;
                if (!long.TryParse(values[0], out seqId))
                {
                    continue;
                }

                // selected reward number
                int rewardNumber;
                if (!int.TryParse(values[1], out rewardNumber))
                {
                    continue;
                }

                DRSequenceDTO drSeq = drCache.GetDrSequenceDto(streakIndex, rewardNumber, seqId);
                if (drSeq != null)
				{
					seqList.Add(drSeq);
				}
			}
			return seqList;
        }
	}
}
