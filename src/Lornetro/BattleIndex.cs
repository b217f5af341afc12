/*
 * Groups battle definitions by quest from the sim data. Load walks the quest-battle links in
 * ascending id order, so each quest's list follows its links' ids. An entry that is not a
 * quest-battle definition, or names a battle id that is not there, is skipped.
 */
using System.Collections.Generic;

namespace Lornetro
{
	// The battles of each quest, in the order of its quest battles.
	public class BattleIndex
	{
		private readonly Dictionary<int, List<SimBattleDefinition>> battlesByQuestId = new Dictionary<int, List<SimBattleDefinition>>();

		public void Load(SimDataManager dataManager)
		{
			// Clearing first lets Load run again after new data is loaded without doubling the
			// lists.
			battlesByQuestId.Clear();
			Dictionary<int, SimTunableObject> questBattles = dataManager.GetAllTunableObjectsOfType(SimDataTypes.QuestBattle);
			Dictionary<int, SimTunableObject> battles = dataManager.GetAllTunableObjectsOfType(SimDataTypes.Battle);
			List<int> ids = new List<int>(questBattles.Keys);
			ids.Sort();
			for (int i = 0; i < ids.Count; i++)
			{
				SimQuestBattleDefinition questBattle = questBattles[ids[i]] as SimQuestBattleDefinition;
				SimTunableObject battle;
				if (questBattle == null || !battles.TryGetValue(questBattle.battleId, out battle))
				{
					continue;
				}
				List<SimBattleDefinition> list;
				if (!battlesByQuestId.TryGetValue(questBattle.questId, out list))
				{
					list = new List<SimBattleDefinition>();
					battlesByQuestId[questBattle.questId] = list;
				}
				list.Add(battle as SimBattleDefinition);
			}
		}

		public List<SimBattleDefinition> GetBattlesByQuestId(int questId)
		{
			List<SimBattleDefinition> list;
			// An unknown quest gets a new empty list on every call that is never stored, so adding
			// to it leaves the index unchanged.
			return battlesByQuestId.TryGetValue(questId, out list) ? list : new List<SimBattleDefinition>();
		}
	}
}
