/*
 * Decorator that re-ticks its child inside one tick while a blackboard bool stays true, returning
 * early on running and otherwise returning the child's last status.
 */
using System;

public class WhileLoopDecorator : DecoratorNode
{
    public BTree.BlackboardKey m_LoopInvariant = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public WhileLoopDecorator()
        : base()
    {

    }

    public WhileLoopDecorator(WhileLoopDecorator node)
        : base(node)
    {
        m_LoopInvariant = new BTree.BlackboardKey(Guid.NewGuid().ToString());
        m_LoopInvariant = node.m_LoopInvariant.Clone();
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        STATUS childStatus = STATUS.STATE_COMPLETE;

        // The bool is forced true on every tick, so the child must set it false to end the loop,
        // and a resumed running child starts with it true again.
        behaviourTree.SetBlackboardEntry(m_LoopInvariant, true);
        while (true)
        {
            childStatus = Child.Tick(behaviourTree);

            //if the child is still running, we mirror the status and get-out.
            if (childStatus == STATUS.STATE_RUNNING)
            {
                return childStatus;
            }//end if

            if(behaviourTree.GetBlackboardValue<bool>(m_LoopInvariant) == false)
            {
                break;
            }//end if
        }

        return childStatus;
    }

    public override BehaviourTreeNode Clone()
    {
        return new WhileLoopDecorator(this);
    }
}
