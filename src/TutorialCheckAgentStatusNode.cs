/*
 * Tutorial node that completes when checkHasTurn is set and the agent with agentId has the turn;
 * otherwise it fails. A missing simulation or agent completes.
 */
using BehaviourTreeInternal;
using BTree;
using TalviNia;

    public class TutorialCheckAgentStatusNode : BehaviourTreeNode
    {
        public int agentId;
        public bool checkHasTurn;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            BlackUnitySim blackSim = ServiceLocator.Get<BlackUnitySim>();
            var simAgent = blackSim.SimManager;

            if (simAgent == null)
            {
                return STATUS.STATE_COMPLETE;
            }

            var agent = simAgent.GetAgentByID(agentId);
            if (agent == null)
            {
                GARLETORDebug.LogError("Agent: " + agentId.ToString() + " was not found!");
                return STATUS.STATE_COMPLETE;
            }

            // With checkHasTurn false this test can never pass, so the node fails for any agent
            // that was found.
            if (checkHasTurn && agent.HasTurn())
            {
                return STATUS.STATE_COMPLETE;
            }

            return STATUS.STATE_FAILED;
        }
    }
