/*
 * Groups battle lines under their battle's id. Load clears the index, then walks the lines in
 * ascending id order and skips any entry that is not a battle-line definition.
 */
using System.Collections.Generic;

namespace Lornetro
{
	// The lines (enemy placements) of each battle, in id order.
	public class BattleLineIndex
	{
		private readonly Dictionary<int, List<SimBattleLineDefinition>> battleLinesByBattleId = new Dictionary<int, List<SimBattleLineDefinition>>();

		public void Load(SimDataManager dataManager)
		{
			battleLinesByBattleId.Clear();
			Dictionary<int, SimTunableObject> all = dataManager.GetAllTunableObjectsOfType(SimDataTypes.BattleLine);
			List<int> ids = new List<int>(all.Keys);
			ids.Sort();
			for (int i = 0; i < ids.Count; i++)
			{
				SimBattleLineDefinition line = all[ids[i]] as SimBattleLineDefinition;
				if (line == null)
				{
					continue;
				}
				List<SimBattleLineDefinition> list;
				if (!battleLinesByBattleId.TryGetValue(line.battleId, out list))
				{
					list = new List<SimBattleLineDefinition>();
					battleLinesByBattleId[line.battleId] = list;
				}
				list.Add(line);
			}
		}

		public List<SimBattleLineDefinition> GetBattleLinesByBattleId(int battleId)
		{
			List<SimBattleLineDefinition> list;
			// The stored lists are returned as they are, so changing one changes the index; an
			// unknown battle id gets a new empty list each call.
			return battleLinesByBattleId.TryGetValue(battleId, out list) ? list : new List<SimBattleLineDefinition>();
		}
	}
}
