/*
 * Applies the autoplay target pick stored on the sim manager's active state to the agent. It fails
 * outside autoplay, for factions other than Team1, or when the other faction has no living
 * characters. When the agent's current action targets an ally, an existing ally target that is
 * alive and visible is kept; otherwise the picked ally is applied. In all other cases the picked
 * enemy is applied. Each newly applied target is written to the blackboard and to the target
 * manager.
 */
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectAutoplayManualEnemyTargetNode : SimAgentNode
    {
        public BTree.BlackboardKey bbTargetEnemyId = new BTree.BlackboardKey("$TargetEnemyId");
        public BTree.BlackboardKey bbTargetAllyId = new BTree.BlackboardKey("$TargetAllyId");

        public SelectAutoplayManualEnemyTargetNode() { }

        public SelectAutoplayManualEnemyTargetNode(SelectAutoplayManualEnemyTargetNode node) : base(node)
        {
            bbTargetEnemyId = new BTree.BlackboardKey("$TargetEnemyId");
            bbTargetAllyId = new BTree.BlackboardKey("$TargetAllyId");
            bbTargetEnemyId = node.bbTargetEnemyId.Clone();
            bbTargetAllyId = node.bbTargetAllyId.Clone();
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent agent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            if (!simManager.ActiveState.IsAutoplay)
            {
                return STATUS.STATE_FAILED;
            }
            // The picks are Team1's (SimCommandAutoplaySelectTarget), alike in both sims of a real-time match.
            if (agent.faction != FactionType.Team1)
            {
                return STATUS.STATE_FAILED;
            }
            // The enemy list only serves to fail early when no living enemies remain; the picked
            // target is not checked against it.
            List<SimPlayerAgent> possibleEnemies = simManager.GetLivingCharactersOfOtherFaction(agent.faction, true, true);
            if (possibleEnemies.Count == 0)
            {
                return STATUS.STATE_FAILED;
            }

            SimPlayerAgent targetAgent;
            bool isAllyTarget = false;
            // With no current action, the node takes the enemy branch.
            if (agent.currentAction != null)
            {
                isAllyTarget = agent.currentAction.IsTargetingAlly();
            }
            if (isAllyTarget)
            {
                if (agent.targetManager.HasAllyTarget())
                {
                    targetAgent = simManager.GetAgentByID(agent.targetManager.currentAllyTargetId);
                    if (targetAgent != null && targetAgent.isAlive && targetAgent.isVisible)
                    {
                        // Keeping the existing ally target returns early without rewriting the
                        // blackboard entry.
                        return STATUS.STATE_COMPLETE;
                    }
                }
                targetAgent = simManager.GetAgentByID(simManager.ActiveState.AutoplayPickedTargetAlly);
                // A picked ally must be alive and visible, or the node fails and leaves the
                // current ally target in place.
                if (targetAgent == null || !targetAgent.isAlive || !targetAgent.isVisible)
                {
                    return STATUS.STATE_FAILED;
                }
                behaviourTree.SetBlackboardEntryByType<int>(bbTargetAllyId, targetAgent.GetObjectId());
                agent.targetManager.SetAllyTarget(targetAgent);
            }
            else
            {
                targetAgent = simManager.GetAgentByID(simManager.ActiveState.AutoplayPickedTarget);
                // The enemy pick only has to resolve to an agent.
                if (targetAgent == null)
                {
                    return STATUS.STATE_FAILED;
                }
                behaviourTree.SetBlackboardEntryByType<int>(bbTargetEnemyId, targetAgent.GetObjectId());
                agent.targetManager.SetEnemyTarget(targetAgent);
            }
            return STATUS.STATE_COMPLETE;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectAutoplayManualEnemyTargetNode(this);
        }
    }
}
