/*
 * Chooses an enemy target by affinity among the living characters of the other faction. The enemy
 * with the lowest SimAffinityStrength from SimBaseStatUtils.GetAffinity wins, and ties go to lower
 * current health. The result is given only to the agent's target manager; no blackboard entry is
 * written.
 */
using System.Collections.Generic;

namespace Lornetro
{
    public class SelectAffinityEnemyTargetNode : SimAgentNode
    {
        public SelectAffinityEnemyTargetNode() { }

        public SelectAffinityEnemyTargetNode(SelectAffinityEnemyTargetNode node) : base(node)
        {
            // Do nothing
        }

        public override STATUS Tick(BTree.BehaviourTree behaviourTree)
        {
            SimPlayerAgent agent = GetSimAgent(behaviourTree);
            BlackSimManager simManager = GetSimManager(behaviourTree);
            List<SimPlayerAgent> possibleEnemies = simManager.GetLivingCharactersOfOtherFaction(agent.faction, true, true);

            if (possibleEnemies.Count == 0)
            {
                return STATUS.STATE_FAILED;
            }

            // Start with the first one as the best target
            SimPlayerAgent bestTargetAgent = possibleEnemies[0];
            SimAffinityStrength bestAffinity = SimBaseStatUtils.GetAffinity(agent, bestTargetAgent);
            // Example with three enemies of equal affinity at 50, 30 and 30 health: the second
            // replaces the first, and the third does not replace the second because the health
            // test is strict, so the earlier of equal candidates is kept.
            for (int i = 1; i < possibleEnemies.Count; i++)
            {
                SimPlayerAgent enemy = possibleEnemies[i];
                SimAffinityStrength affinity = SimBaseStatUtils.GetAffinity(agent, enemy);
                // The enum compares by its underlying value, so the lowest-valued affinity wins.
                if (affinity < bestAffinity) // lower is better
                {
                    bestTargetAgent = enemy;
                    bestAffinity = affinity;
                }
                else if (affinity == bestAffinity)
                {
                    if (enemy.CurrentHealthPoints < bestTargetAgent.CurrentHealthPoints)
                    {
                        bestTargetAgent = enemy;
                    }
                }
            }

            agent.targetManager.SetEnemyTarget(bestTargetAgent);
            return STATUS.STATE_COMPLETE;
        }

        public override BehaviourTreeNode Clone()
        {
            return new SelectAffinityEnemyTargetNode(this);
        }
    }
}
