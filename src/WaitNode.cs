/*
 * Behaviour-tree leaf that stays running until a set number of milliseconds has passed on a
 * Stopwatch started at its first tick. _isProcessing marks a wait in progress and is cleared on
 * completion, so the following tick begins a fresh wait.
 */
using System.Diagnostics;

public class WaitNode : BehaviourTreeNode
{
    public long m_WaitMilliseconds;

    bool _isProcessing;
    Stopwatch _timer;

    public WaitNode()
        : base()
    {
        _timer = new Stopwatch();   
    }

    public WaitNode(WaitNode node)
        : base(node)
    {
        m_WaitMilliseconds = node.m_WaitMilliseconds;
        _isProcessing = node._isProcessing;
        // A copy taken mid-wait restarts its timer from zero instead of inheriting the elapsed
        // time.
        _timer = _isProcessing ? Stopwatch.StartNew() : new Stopwatch();
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (m_WaitMilliseconds <= 0)
        {
            return STATUS.STATE_COMPLETE;
        }

        if (_isProcessing == false)
        {
            _isProcessing = true;
            _timer.Reset();
            _timer.Start();
        }
        else
        {
            if (_timer.ElapsedMilliseconds >= m_WaitMilliseconds)
            {
                _timer.Stop();
                _isProcessing = false;
                return STATUS.STATE_COMPLETE;
            }
        }

        return STATUS.STATE_RUNNING;
    }

    public override BehaviourTreeNode Clone()
    {
        return new WaitNode(this);
    }
}
