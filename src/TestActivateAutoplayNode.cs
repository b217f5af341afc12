/*
 * A behaviour-tree check that completes only when BlackUnitySim and AutoplayManager are both
 * registered and the autoplay manager is initialized, not already in autoplay and not waiting for
 * a response. Every other case fails. It only reads state and starts nothing.
 */
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;
using BTree;
using common.x.systemex;
using Lornetro;
using online.common.services.itemtx;

public class TestActivateAutoplayNode : BehaviourTreeNode
{
    public TestActivateAutoplayNode() : base()
    {
    }

    /// <summary>
    /// Clones carry no extra fields, so the copy constructor only forwards to the base.
    /// </summary>
    public TestActivateAutoplayNode(TestActivateAutoplayNode node) : base(node)
    {
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestActivateAutoplayNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // BlackUnitySim is only checked for registration and is never fetched.
        if (!BlackcombServiceLocator.IsRegistered<BlackUnitySim>() || !BlackcombServiceLocator.IsRegistered<AutoplayManager>())
            return STATUS.STATE_FAILED;
                
        var autoplayManager = BlackcombServiceLocator.Get<AutoplayManager>();

        if (autoplayManager.IsInitialized && !autoplayManager.IsInAutoplay && !autoplayManager.WaitingForResponse)
        {
            return STATUS.STATE_COMPLETE;
        }
        else
        {
            return STATUS.STATE_FAILED;
        }
    }
}
