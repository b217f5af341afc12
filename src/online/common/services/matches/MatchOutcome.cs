/*
 * Match outcomes with fixed values; WIN and LOSE are aliases equal to Win and Lose.
 */
namespace online.common.services.matches
{
	public enum MatchOutcome
	{
		Undefined = 0,
		Win = 1,
		Lose = 2,
		Draw = 3,
		Drop = 4,
		Error = 5,
		WIN = Win,
		LOSE = Lose
	}
}
