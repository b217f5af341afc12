namespace Lornetro
{
	/// <summary>
	/// The player's quest progress, as unlock and progression checks of the sim data read it.
	/// </summary>
	public interface IBlackcombQuest
	{
		bool IsCleared(int[] questIds);

		bool IsComplete(int[] questIds);

		void GetObjectives(int questId, out bool obj1, out bool obj2, out bool obj3);

		int NumberOfPlays(int questId);

		int SkullCount();
	}
}
