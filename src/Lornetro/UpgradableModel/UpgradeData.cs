/*
 * Carries the before-and-after figures of a proposed upgrade (levels, xp and curve base values)
 * together with the stat changes it would bring.
 */
using System.Collections.Generic;

namespace Lornetro.UpgradableModel
{
	public class UpgradeData
	{
		public long currentLevel;
		public long upgradedLevel;
		public int currentXp;
		public int projectedXp;
		public int currentLevelBaseXp;
		public int nextLevelBaseXp;
		public int maxLevelBaseXp;
		public int projectedLevelBaseXp;
		public int projectedNextLevelBaseXp;
		public bool isMaxLevel;
		public List<UpgradeStatDetails> upgradeStatsDetail;

		public UpgradeData()
		{
		}

		public void AddDetails(UpgradeStatDetails detail)
		{
			// The detail list is created on the first add, so it stays null until something is
			// added.
			if (upgradeStatsDetail == null)
			{
				upgradeStatsDetail = new List<UpgradeStatDetails>();
			}
			upgradeStatsDetail.Add(detail);
		}

		public void AddDetails(List<UpgradeStatDetails> details)
		{
			if (upgradeStatsDetail == null)
			{
				upgradeStatsDetail = new List<UpgradeStatDetails>();
			}
			upgradeStatsDetail.AddRange(details);
		}
	}
}
