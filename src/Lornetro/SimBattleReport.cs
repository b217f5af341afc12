/*
 * Records the agents killed in a simulated battle, keyed by agent id. Each entry holds a loot
 * table, a value and a character definition id, and can be read and written in binary field by
 * field.
 */
using System.Collections.Generic;
using UnityEngine;
using DordaLia;
using System.IO;

namespace Lornetro {
public class SimBattleReport {

	public class KilledEnemyReport : ICustomSerializer<KilledEnemyReport> {
		public int killLootTable { get; set; }
		public int value { get; set; }
		public long characterDefId { get; set; }
		/// <summary>
		/// Writes an int, an int and a long, 16 bytes in all; Deserialize must read them back in
		/// this same order.
		/// </summary>
		public virtual void Serialize(BinaryWriter s) {
			s.Write(killLootTable);
			s.Write(value);
			s.Write(characterDefId);
		}

		public virtual void Deserialize(BinaryReader s) {
			killLootTable = s.ReadInt32();
			value = s.ReadInt32();
			characterDefId = s.ReadInt64();
		}
	}

	public Dictionary<int, KilledEnemyReport> killedEnemyIdToReportMap { get; private set; }

	public SimBattleReport() {
		killedEnemyIdToReportMap = new Dictionary<int, KilledEnemyReport>();
	}

	public void AddKilledEnemy(int agentId, int killLootTable, int killValueOverride, long characterDefId) {
		KilledEnemyReport report = new KilledEnemyReport {
			killLootTable = killLootTable,
			value = killValueOverride,
			characterDefId = characterDefId,
		};
		// Dictionary.Add throws on an agent id that is already present, so each agent can be
		// recorded only once; HasBeenKilled does the same lookup.
		killedEnemyIdToReportMap.Add(agentId, report);
	}
	public bool HasBeenKilled(int agentId) {
		return killedEnemyIdToReportMap.ContainsKey(agentId);
	}
}
}
