/*
 * Records one stat's value before and after an upgrade.
 */
namespace Lornetro.UpgradableModel
{
	public class UpgradeStatDetails
	{
		public string statKey;
		public long from;
		public long to;

		public UpgradeStatDetails(string key, int fromValue, int toValue)
		{
			statKey = key;
			from = fromValue;
			to = toValue;
		}
	}
}
