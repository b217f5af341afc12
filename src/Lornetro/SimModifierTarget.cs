/*
 * The side a modifier set applies to, chosen per challenger through modTarget.
 */
namespace Lornetro
{
    public enum SimModifierTarget
    {
        Player1,
        Player2,
        Agent1,
        Agent2,
    }
}
