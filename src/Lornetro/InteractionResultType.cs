/*
 * Timing grades from MISS at 0 to PERFECT at 4; INVALID sits below them at -1.
 */
namespace Lornetro
{
    public enum InteractionResultType
    {
        INVALID = -1,
        MISS = 0,
        LATE = 1,
        OK = 2,
        GOOD = 3,
        PERFECT = 4,
    }
}
