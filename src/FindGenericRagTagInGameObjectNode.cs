/*
 * Behaviour-tree node that reads a source GameObject from the blackboard and resolves a tag
 * through a rag-tag collection on that object. Each tick it writes the result, which may be null,
 * to the target blackboard key. A missing result then runs, fails or completes according to the
 * flags, as in the collection-id based lookup. The static helper takes an index for tags
 * registered more than once.
 */
using System;
using BehaviourTreeInternal;
using BTree;
using TalviNia.Tags;
using UnityEngine;

public class FindGenericRagTagInGameObjectNode : BehaviourTreeNode
{
    public BlackboardKey m_SourceGameObject = new BlackboardKey("");
    public string m_GameObjectTag;
    public BlackboardKey m_TargetGameObject = new BlackboardKey("");
    public bool m_FailOnNotFound = false;
    public bool m_WaitUntilNotFound = true;

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        // The cast gives null when the key holds nothing or an object of another type; the lookup
        // then returns null.
        var sourceGameObject = behaviourTree.GetBlackboardValue<object>(m_SourceGameObject) as GameObject;

        GameObject targetGameObject = FindRagTagInObjectHeirarchy(sourceGameObject, m_GameObjectTag);

        behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, targetGameObject);

        if (targetGameObject == null)
        {
            // Without a tag the lookup can never succeed, so the node completes rather than
            // running forever.
            if (String.IsNullOrEmpty(m_GameObjectTag))
            {
                return STATUS.STATE_COMPLETE;
            }

            // Running takes priority over failing when both flags are set; with neither set the
            // node completes.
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

    public static GameObject FindRagTagInObjectHeirarchy(GameObject sourceObj, string tag, int ragTagSequence = 0)
    {
        if (String.IsNullOrEmpty(tag) || sourceObj == null)
        {
            return null;
        }

        GameObject targetGameObject = null;

        // Find registered Rag Tag collection.
        RagTagCollection collection = sourceObj.GetComponent<RagTagCollection>();
        // RagTagAssembler is assigned to the same variable, so it is a kind of RagTagCollection.
        // GetComponent looks only at the source object itself, not its children.
        if (collection == null)
            collection = sourceObj.GetComponent<RagTagAssembler>();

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
