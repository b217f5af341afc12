namespace Lornetro
{
    // How a map place starts: open, locked until its unlock script holds, or hidden until then.
    public enum SimLockState
    {
        Unlocked,
        Locked,
        HiddenLocked,
    }
}
