/*
 * Affinities of items and of talisman slots; None is the zero default.
 */
namespace Lornetro
{
    public enum SimItemAffinityTypes
    {
        None,
        Past,
        Present,
        Future,
        Space,
        Void,
        FreeSlot,
    }
}
