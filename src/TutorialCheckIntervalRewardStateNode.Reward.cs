/*
 * Names the interval reward type whose state the node checks.
 */
using Lornetro;

    public partial class TutorialCheckIntervalRewardStateNode
    {
        public IntervalRewardType rewardType;
    }
