/*
 * Adds the evaluation result code, and a loot type per output item.
 */
using Lornetro;

namespace blackcomb.common.services.loot
{
	public partial class LootTableEvaluatorOutput
	{
		public LootTableEvaluationResult Result { get; set; }

		public partial class Item
		{
			public SimLootType Type { get; set; }
		}
	}
}
