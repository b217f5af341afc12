using Lornetro;

namespace blackcomb.common.services.inventory
{
	public sealed partial class CharacterAbilityHelper
	{
		/// <summary>
		/// Indexed by SimAbilityIndex; Flag marks the abilities the character has.
		/// </summary>
		private LevelValues[] levels;

		public partial struct LevelValues
		{
			public SimAbilityIndex Index;

			public int CurrentLevel;

			public int Remaining;

			public bool Flag;

			public bool Unlocked;

			public SimAbilityLevelDefinition AbilityDefinition;
		}
	}
}
