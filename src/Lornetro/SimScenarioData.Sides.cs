namespace Lornetro
{
	public partial class SimScenarioData
	{
		// The local player's side and the other side.
		public FactionType playerFactionType;
		public FactionType opponentFactionType;

		public partial class EddieBattleCharacterDef
		{
			// The time period this primary character stands for.
			public SimTimePeriods timePeriod;
		}

		public partial class BattleFormationDef
		{
			// The time period of the primary character that starts the battle.
			public static SimTimePeriods PRIMARY_TIME_PEROID;
		}

		public partial class PlayerChallengerDef
		{
			public FactionType faction;
			public ControlType controlType;
			public SimModifierTarget modTarget;
		}
	}
}
