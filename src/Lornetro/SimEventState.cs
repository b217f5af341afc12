/*
 * Event progress: Busy, the zero default, or Complete.
 */
namespace Lornetro
{
    public enum SimEventState
    {
        Busy,
        Complete,
    }
}
