/*
 * Behaviour-tree node that looks up a GameObject by a rag-tag collection id and a tag registered
 * in that collection. Each tick it writes the result, which may be null, to the m_TargetGameObject
 * blackboard key. When nothing is found, the flags decide whether the node keeps running, fails or
 * completes. The static lookup is public and takes an index for tags registered more than once.
 */
using System;
using BehaviourTreeInternal;
using BTree;
using TalviNia.Tags;
using UnityEngine;

public class FindGameObjectByRagTagNode : BehaviourTreeNode
{
    public string m_CollectionTag;
    public string m_GameObjectTag;
    public BlackboardKey m_TargetGameObject = new BlackboardKey("");
    public bool m_FailOnNotFound = false;
    public bool m_WaitUntilNotFound = true;

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        GameObject targetGameObject = FindRagTagObject(m_CollectionTag, m_GameObjectTag);

        // The entry is written even when the lookup finds nothing, so an object stored on an
        // earlier tick is replaced by null.
        behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, targetGameObject);

        if (targetGameObject == null)
        {
            // A missing collection id or tag makes FindRagTagObject return null on every tick, so
            // the node completes instead of waiting.
            if (String.IsNullOrEmpty(m_CollectionTag) || String.IsNullOrEmpty(m_GameObjectTag))
            {
                return STATUS.STATE_COMPLETE;
            }

            // Waiting is checked before failing, so with both flags set the node returns running;
            // with neither set it falls through to complete.
            if (m_WaitUntilNotFound)
            {
                return STATUS.STATE_RUNNING;
            }

            if (m_FailOnNotFound)
            {
                return STATUS.STATE_FAILED;
            }
        }
        else
        {
            return STATUS.STATE_COMPLETE;
        }

        return STATUS.STATE_COMPLETE;
    }

    public static GameObject FindRagTagObject(string collectionId, string tag, int ragTagSequence = 0)
    {
        if (String.IsNullOrEmpty(tag) || String.IsNullOrEmpty(collectionId))
        {
            return null;
        }

        GameObject targetGameObject = null;

        // Find registered Rag Tag collection.
        RagTagCollection collection = RagTagCollection.TryGetTagCollection(collectionId);
        if (collection != null)
        {
            // Find Rag Tag for unique ID.
            RagTag[] ragTags = collection.GetRegisteredTags(tag);

            // Does the screen contain the Rag Tag?
            if (ragTags.Length > ragTagSequence)
            {
                // Use Rag Tagged gameObject.
                targetGameObject = ragTags[ragTagSequence].gameObject;
            }
        }

        return targetGameObject;
    }
}
