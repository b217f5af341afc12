namespace Lornetro
{
	public static class SimUnlockCondition
	{
		// The functions of a progression script. Cleared, Complete and Played take quest ids; Skulls
		// takes the number of skulls (quest objectives) needed, then the quest ids they count over.
		public enum FunctionTypes
		{
			Cleared = 0,
			Complete = 1,
			Skulls = 2,
			Played = 3,
		}
	}
}
