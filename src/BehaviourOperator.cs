using BTree;

/// <summary>
/// Runs a behaviour tree once it is mounted: each Tick ticks the tree, and a finished tree completes the operator.
/// </summary>
public class BehaviourOperator
{
    public BehaviourTree BehaviourTree { get; set; }

    public bool IsMounted { get; set; }

    public bool KeepMountOnCompleted { get; set; }

    public int TickCount { get; private set; }

    /// <summary>
    /// Ticks the tree; true once the tree has finished (completed or failed).
    /// </summary>
    public bool Tick()
    {
        if (BehaviourTree == null || !IsMounted)
        {
            return false;
        }

        ++TickCount;
        BehaviourTree.STATUS status = BehaviourTree.Tick();
        if (status == BehaviourTree.STATUS.STATE_RUNNING)
        {
            return false;
        }

        if (!KeepMountOnCompleted)
        {
            OnComplete(status == BehaviourTree.STATUS.STATE_COMPLETE);
        }
        return true;
    }

    protected virtual void OnComplete(bool success)
    {
        IsMounted = false;
    }

    public virtual BehaviourOperator Clone()
    {
        BehaviourOperator clone = (BehaviourOperator)MemberwiseClone();
        clone.BehaviourTree = BehaviourTree == null ? null : BehaviourTree.Clone();
        clone.TickCount = 0;
        return clone;
    }
}
