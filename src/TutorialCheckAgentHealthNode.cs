/*
 * Tutorial node that compares a simulation agent's current health percentage with healthPercent
 * using the configured condition. A match completes. A mismatch fails, or keeps the node running
 * when returnRunningOnFail is set, so the check repeats on later ticks. A missing simulation or
 * agent completes rather than failing.
 */
using BehaviourTreeInternal;
using BTree;
using TalviNia;

    public partial class TutorialCheckAgentHealthNode : BehaviourTreeNode
    {
        public int agentId;
        public int healthPercent;
        public bool returnRunningOnFail = false;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            BlackUnitySim blackSim = BlackcombServiceLocator.Get<BlackUnitySim>();
            var simAgent = blackSim.SimManager;

            if (simAgent == null)
            {
                return STATUS.STATE_COMPLETE;
            }

            var agent = simAgent.GetAgentByID(agentId);
            if (agent == null)
            {
                // An unknown agent id is logged as an error, but the node still completes, so the
                // tree moves on.
                GARLETORDebug.LogError("Agent: " + agentId.ToString() + " was not found!");
                return STATUS.STATE_COMPLETE;
            }

            // Example: healthPercent 50 with LESS_THAN completes once the agent is at 49 or lower
            // and misses at 50. A condition value outside these four checks matches none and falls
            // through.
            if (condition == MathCondition.GREATER_THAN && agent.CurrentHealthPointPercent > healthPercent)
            {
                return STATUS.STATE_COMPLETE;
            }

            if (condition == MathCondition.GREATER_THAN_EQUAL && agent.CurrentHealthPointPercent >= healthPercent)
            {
                return STATUS.STATE_COMPLETE;
            }

            if (condition == MathCondition.LESS_THAN && agent.CurrentHealthPointPercent < healthPercent)
            {
                return STATUS.STATE_COMPLETE;
            }

            if (condition == MathCondition.LESS_THAN_EQUAL && agent.CurrentHealthPointPercent <= healthPercent)
            {
                return STATUS.STATE_COMPLETE;
            }

            if (returnRunningOnFail)
            {
                return STATUS.STATE_RUNNING;
            }

            return STATUS.STATE_FAILED;
        }
    }
