/*
 * Tutorial step that reads a GameObject from the UIGridObject blackboard key and finds a UIGrid on
 * it or its children. It then writes the grid's child at childIndex under TargetGameObject for
 * later steps. It fails when the source object is missing or has no UIGrid.
 */
using UnityEngine;
using BTree;

public class TutorialFindChildOfUIGridNode : BehaviourTreeNode
{
    public BlackboardKey m_UIGridObject = new BlackboardKey("UIGridObject");
    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");
    public int childIndex;

    public TutorialFindChildOfUIGridNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        GameObject uiGridObject = behaviourTree.GetBlackboardValue<object>(m_UIGridObject) as GameObject;
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        if (uiGridObject != null)
        {
            UIGrid grid = uiGridObject.GetComponentInChildren<UIGrid>();
            if (grid == null)
            {
                return STATUS.STATE_FAILED;
            }

            Transform childTransform = grid.GetChild(childIndex);
            behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, childTransform.gameObject);

            return STATUS.STATE_COMPLETE;
        }

        return STATUS.STATE_FAILED;
    }
}
