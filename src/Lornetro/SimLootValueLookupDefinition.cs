using System;

namespace Lornetro
{
	// The loot value of an item of one star level (the object's id), by item level.
	[Serializable]
	public class SimLootValueLookupDefinition : SimTunableObject
	{
		public int[] LevelValues = new int[0];

		public SimLootValueLookupDefinition() : base(SimDataTypes.CharacterLootValues)
		{
		}
	}
}
