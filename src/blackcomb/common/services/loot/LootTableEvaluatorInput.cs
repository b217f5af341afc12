using System.Collections.Generic;
using Lornetro;

namespace blackcomb.common.services.loot
{
	/// <summary>
	/// The loot tables to evaluate, each with the value it is rolled with.
	/// </summary>
	public class LootTableEvaluatorInput
	{
		public LootTableEvaluatorInput()
		{
			Parameters = new List<Parameter>();
		}

		public List<Parameter> Parameters { get; set; }

		public class Parameter
		{
			public SimLootGraphNodeDefinition LootTable { get; set; }

			public float Value { get; set; }

			/// <summary>
			/// Credits the rolled quantities as AlternativeQuantity (bonuses) instead of DefaultQuantity.
			/// </summary>
			public bool UseAlternativeQuantity { get; set; }

			public int Version { get; set; }
		}
	}
}
