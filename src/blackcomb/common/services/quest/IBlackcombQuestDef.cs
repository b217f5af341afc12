/*
 * Read-only quest definition with an id, name and version, and three objectives that each carry a
 * type, amount, loot table, reward value and comparison function. It also holds unlock, start and
 * replay costs, timing fields and completion rewards.
 */
using System;

namespace blackcomb.common.services.quest
{
	public interface IBlackcombQuestDef
	{
		int Id { get; }
		string QuestName { get; }
		int Version { get; }

		// Objective 1
		string Objective1Type { get; }

		int Objective1Amount { get; }

		string Objective1LootTable { get; }

		int Objective1RewardValue { get; }

		string Objective1ComparisonFunction { get; }

		// Objective 2
		string Objective2Type { get; }

		int Objective2Amount { get; }

		string Objective2LootTable { get; }

		int Objective2RewardValue { get; }

		string Objective2ComparisonFunction { get; }

		// Objective 3
		string Objective3Type { get; }

		int Objective3Amount { get; }

		string Objective3LootTable { get; }

		string Objective3ComparisonFunction { get; }

		int Objective3RewardValue { get; }

		// Unlock / Costs
		string UnlockRequirements { get; }

		/// <summary>
		/// Costs, like the unlock requirements, come as raw strings, so any structure inside them
		/// is left to whoever reads this definition.
		/// </summary>
		string UnlockCosts { get; }

		string StartCosts { get; }

		string ReplayCosts { get; }

		int SuccessToLock { get; }

		/// <summary>
		/// Duration and CooldownTime are longs whose units this interface does not fix.
		/// </summary>
		long Duration { get; }

		long CooldownTime { get; }

		int UnlockOffset { get; }

		int EventType { get; }

		string KeyRecipe { get; }

        string CompletedLootTable { get; }

        int CompletedRewardValue { get; }

        bool IsIncremental { get; }
	}
}
