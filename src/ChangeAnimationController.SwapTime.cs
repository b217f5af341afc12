using UnityEngine;

public partial class ChangeAnimationController
{
    // When the secondary controller takes over: as the state is entered or as it is left.
    public enum SwapTriggerState
    {
        OnEnter,
        OnExit,
    }

    public SwapTriggerState swapTime;
}
