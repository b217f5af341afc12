/// <summary>
/// Behaviour-tree leaf that stays running for a set number of ticks, then completes and resets its
/// counter for reuse.
/// </summary>
public class WaitFramesNode : BehaviourTreeNode
{
    public int numFramesToWait;

    [BTree.BehaviourTreeHideInInspector]
    public int _framesWaited;
    
	public WaitFramesNode()
        : base()
    {

    }

    public WaitFramesNode(WaitFramesNode node)
        : base(node)
    {
        numFramesToWait = node.numFramesToWait;
        _framesWaited = node._framesWaited;
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // With 2 frames to wait, two ticks raise the counter to 2 while returning running, and the
        // third completes; 0 completes at once.
        if (_framesWaited == numFramesToWait)
        {
            _framesWaited = 0;
            return STATUS.STATE_COMPLETE;
        }
        else
        {
            ++_framesWaited;
        }
        return STATUS.STATE_RUNNING;
    }

    public override BehaviourTreeNode Clone()
    {
        return new WaitFramesNode(this);
    }

}
