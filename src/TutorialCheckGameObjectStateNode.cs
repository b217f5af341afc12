/*
 * Tutorial node that reads a GameObject from the blackboard and fails only when checkIsActive is
 * set and that object is inactive in the hierarchy; every other case completes.
 */
using BehaviourTreeInternal;
using BTree;
using UnityEngine;


    public class TutorialCheckGameObjectStateNode : BehaviourTreeNode
    {
        public BlackboardKey m_TargetGameObject = new BlackboardKey("");

        public bool checkIsActive;
        public bool isActive;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            var targetGameObject = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;

            // A missing entry, or one that is not a GameObject, completes, so the check passes
            // when there is nothing to test.
            if (targetGameObject == null)
            {
                return STATUS.STATE_COMPLETE;
            }

            // activeInHierarchy is false when any parent is inactive, even if the object's own
            // active flag is set.
            if (checkIsActive && !targetGameObject.activeInHierarchy)
            {
                return STATUS.STATE_FAILED;
            }

            return STATUS.STATE_COMPLETE;
        }
    }
