/*
 * The three time periods that challengers and primary characters belong to.
 */
namespace Lornetro
{
    public enum SimTimePeriods
    {
        Past,
        Present,
        Future,
    }
}
