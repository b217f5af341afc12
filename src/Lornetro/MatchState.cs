/*
 * Match outcome; InProgress is 0, so an unset state reads as still in progress.
 */
namespace Lornetro
{
    public enum MatchState
    {
        InProgress,
        Team1Win,
        Team2Win,
        Tie,
    }
}
