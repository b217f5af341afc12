/*
 * Groups the quest battle definitions by questId so that one quest's battles can be fetched at
 * once. Load must run before any lookup. It rebuilds the index from the data manager, walking the
 * ids in ascending order, so each quest's list is sorted by battle id.
 */
using System.Collections.Generic;

namespace Lornetro
{
	// The quest battles of each quest, in id order.
	public class QuestBattleIndex
	{
		private readonly Dictionary<int, List<SimQuestBattleDefinition>> questBattlesByQuestId = new Dictionary<int, List<SimQuestBattleDefinition>>();

		public void Load(SimDataManager dataManager)
		{
			questBattlesByQuestId.Clear();
			List<int> ids = new List<int>(dataManager.GetAllTunableObjectsOfType(SimDataTypes.QuestBattle).Keys);
			ids.Sort();
			Dictionary<int, SimTunableObject> all = dataManager.GetAllTunableObjectsOfType(SimDataTypes.QuestBattle);
			for (int i = 0; i < ids.Count; i++)
			{
				SimQuestBattleDefinition questBattle = all[ids[i]] as SimQuestBattleDefinition;
				// Objects of this data type that are not quest battle definitions are skipped.
				if (questBattle == null)
				{
					continue;
				}
				List<SimQuestBattleDefinition> list;
				if (!questBattlesByQuestId.TryGetValue(questBattle.questId, out list))
				{
					list = new List<SimQuestBattleDefinition>();
					questBattlesByQuestId[questBattle.questId] = list;
				}
				list.Add(questBattle);
			}
		}

		public List<SimQuestBattleDefinition> GetQuestBattlesByQuestId(int questId)
		{
			List<SimQuestBattleDefinition> list;
			// An unknown quest gets a new empty list. A known quest gets the index's own list,
			// which the caller then shares.
			return questBattlesByQuestId.TryGetValue(questId, out list) ? list : new List<SimQuestBattleDefinition>();
		}
	}
}
