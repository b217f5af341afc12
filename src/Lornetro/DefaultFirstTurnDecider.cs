/*
 * Decides the first turn with a roll of 0 to 99, succeeding when the roll is at most
 * firstTurnChance.
 */
using GARLETOR;

namespace Lornetro
{
    public class DefaultFirstTurnDecider : IFirstTurnDecider
    {
        bool IFirstTurnDecider.LocalPlayerHasFirstTurn(SimManager simManager)
        {
            return simManager.Rng.Next(0, 100) <= APVPVars.firstTurnChance;
        }
    }
}
