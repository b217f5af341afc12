// Stand-in for the game's server: the player's progress through the tutorials, the ids of those completed as the client
// reports them with its calls (their tutorial part), kept in the player's progress ("1,2,...") that the start sends back.
using System.Linq;
using blackcomb.common.services.tutorial;

namespace StandInServer
{
	public partial class GameServer
	{
		private void CompleteTutorials(BlackcombTutorialDTO tutorial)
		{
			if (tutorial == null || tutorial.completedTutorialIds == null)
			{
				return;
			}
			Player.Progress = string.Join(",", Player.Progress.Split(',').Where(id => id.Length > 0)
				.Union(tutorial.completedTutorialIds.Select(id => id.ToString())));
		}
	}
}
