namespace Lornetro
{
    // When an effect bundle is applied: as the ability resolves, or at the start or end of a turn.
    public enum ApplicationTurn
    {
        ABILITY,
        TURN_START,
        TURN_END,
    }
}
