/*
 * The lock state unlockables start in, taken from SimLockState.
 */
namespace Lornetro
{
    public static class SimUnlockableDefaultState
    {
        public const SimLockState Locked = SimLockState.Locked;
    }
}
