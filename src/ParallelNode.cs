/*
 * Ticks every child in order on each tick and combines the results. An empty node completes. The
 * node fails once failures exceed m_FailureNumberThreshold or when all children fail; otherwise it
 * completes if any child completed, and keeps running if none did.
 */
using BTree;
using UnityEngine;
using System.Collections.Generic;

public class ParallelNode : CompositeNode
{
    public int m_FailureNumberThreshold = 1;

    public ParallelNode()
    {
        m_Children = new List<BehaviourTreeNode>();
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (m_Children.Count == 0)
        {
            return STATUS.STATE_COMPLETE;
        }

        int failureNumber = 0;
        STATUS childResult = STATUS.STATE_RUNNING;

        // If you go linearly through the list of children, then you don't need to track it
        for (int i = 0; i < m_Children.Count; i++)
        {
            BehaviourTreeNode node = m_Children[i];
            STATUS nodeResult = node.Tick(behaviourTree);
            if (nodeResult == STATUS.STATE_COMPLETE)
            {
                childResult = nodeResult;
            }
            else if (nodeResult == STATUS.STATE_FAILED)
            {
                ++failureNumber;
            }

            // With the default threshold of 1, a second failure returns at once and later children
            // are not ticked this time; results RUNNING, COMPLETE, FAILED give COMPLETE.
            if (failureNumber > m_FailureNumberThreshold)
            {
                return STATUS.STATE_FAILED;
            }
        }

        return failureNumber == m_Children.Count ? STATUS.STATE_FAILED : childResult;
    }
}
