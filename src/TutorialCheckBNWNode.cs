/*
 * Tutorial node that completes while the BNW unlock pop-up has not been seen and fails once it
 * has.
 */
using BehaviourTreeInternal;
using BTree;

    public class TutorialCheckBNWNode : BehaviourTreeNode
    {
        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            if (!DungeonNotificationManager.Instance.IsBNWUnlockPopUpSeen())
            {
                return STATUS.STATE_COMPLETE;
            }
            return STATUS.STATE_FAILED;
        }
    }
