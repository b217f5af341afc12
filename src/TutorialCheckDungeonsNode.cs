/*
 * Tutorial node that checks dungeon state. With checkForUnlock it compares whether dungeons are
 * unlocked with requiredBoolState; otherwise, with checkForActiveDungeons, it requires an active
 * time-rift world. A mismatch, or neither flag set, fails.
 */
using BehaviourTreeInternal;
using BTree;

    public class TutorialCheckDungeonsNode : BehaviourTreeNode
    {
        public bool checkForActiveDungeons;
        public bool checkForUnlock = true;
        public bool requiredBoolState = true;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            if (checkForUnlock)
            {
                // requiredBoolState false makes the node complete while dungeons are still locked.
                if (DungeonNotificationManager.Instance.AreDungeonsUnlocked() == requiredBoolState)
                {
                    return STATUS.STATE_COMPLETE;
                }
            }
            else if (checkForActiveDungeons)
            {
                // checkForActiveDungeons is read only when checkForUnlock is false.
                if (SpaceMapDataManager.Instance.IsAnyWorldActive(SpaceMapDataManager.SpaceMapDataType.TimeRift))
                {
                    return STATUS.STATE_COMPLETE;
                }
            }

            return STATUS.STATE_FAILED;
        }
    }
