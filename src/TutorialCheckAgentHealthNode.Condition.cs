    public partial class TutorialCheckAgentHealthNode
    {
        /// <summary>
        /// The comparison the health check uses. Unless it is set otherwise, the check is less than
        /// or equal.
        /// </summary>
        public enum MathCondition
        {
            GREATER_THAN,
            GREATER_THAN_EQUAL,
            LESS_THAN,
            LESS_THAN_EQUAL
        }

        public MathCondition condition = MathCondition.LESS_THAN_EQUAL;
    }
