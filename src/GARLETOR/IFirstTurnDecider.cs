/*
 * Lets the game decide, from the sim manager, whether the local player moves first.
 */
namespace GARLETOR
{
    public interface IFirstTurnDecider
    {
        bool LocalPlayerHasFirstTurn(SimManager simManager);
    }
}
