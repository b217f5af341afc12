/*
 * The states of the battle update loop, from StartGame through waves, turns and actions to
 * GameOver.
 */
namespace Lornetro
{
    public enum UpdateStates
    {
        StartGame,
        StartNextWaveState,
        StartTurn,
        PrepareActions,
        InvokeActions,
        UpdateActions,
        EndAgentTurn,
        EndTurn,
        GameOver,
    }
}
