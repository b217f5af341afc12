/*
 * Tutorial node that decides whether an interval-reward tutorial may proceed. When
 * overrideRequiredTutorialId is set, it fails if the tutorial required for this reward type is not
 * completed. It also fails if the reward's own tutorial is already completed. It then waits while
 * pop-ups are still presenting, and completes once at least requiredRewardNumber rewards have
 * accrued.
 */
using BehaviourTreeInternal;
using BTree;


    public partial class TutorialCheckIntervalRewardStateNode : BehaviourTreeNode
    {
        public int requiredRewardNumber = 1;
        public bool overrideRequiredTutorialId = true;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            // Was set to a required tutorial?
            if (overrideRequiredTutorialId)
            {
                int reqTutId = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.GetIntervalRewardRequiredTutorialId(rewardType);

                // Has the interval reward tutorial Id been completed?
                if (BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>())
                {
                    BlackcombTutorialManager blackTutManger = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
                    if (blackTutManger.IsTutorialCompleted(reqTutId) == false)
                    {
                        return STATUS.STATE_FAILED;
                    }
                }
            }

            // Exclude completed interval reward tutorial Id.
            if (BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>())
            {
                int tutId = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.GetIntervalRewardTutorialId(rewardType);
                BlackcombTutorialManager blackTutManger = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
                if (blackTutManger.IsTutorialCompleted(tutId))
                {
                    return STATUS.STATE_FAILED;
                }
            }

            // The accrued count is read before the pop-up wait but compared only after it; a
            // running result means every later tick reads it again.
            var unAckedRewards = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager.RewardsAccrued;

            // Hold execution until the pop-up queue has been flushed. To prevent overlapping popups.
            if (!Singleton<PopUpManager>.Instance.PresentationComplete)
            {
                return STATUS.STATE_RUNNING;
            }

            // Example: with the default requiredRewardNumber of 1, one accrued reward completes
            // and zero fails.
            if (unAckedRewards >= requiredRewardNumber)
            {
                return STATUS.STATE_COMPLETE;
            }

            return STATUS.STATE_FAILED;
        }
    }
