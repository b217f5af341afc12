using System;
using System.Collections.Generic;
using Lornetro;

namespace blackcomb.common.services.loot
{
	public sealed partial class BlackcombLootEvaluator
	{
		/// <summary>
		/// The SimDataTypes a tunable class is looked up under; filled by ResetStaticVariables.
		/// </summary>
		private static Dictionary<Type, SimDataTypes> TypeDictionary;
	}
}
