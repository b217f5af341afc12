/*
 * Tutorial behaviour-tree step that switches the colliders on the visual bodies of all living sim
 * agents in one Tick and then completes. With enableAll, every agent collider is turned on.
 * Otherwise all are turned off and, unless ignoreTargetGameObject is set, the collider of the
 * GameObject stored under the TargetGameObject blackboard key is turned back on.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialEnableAgentColliderNode : BehaviourTreeNode
{
    public bool enableAll;
    public bool ignoreTargetGameObject;
    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");

    public TutorialEnableAgentColliderNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
        BlackSimManager simManager = blackUnitySim.SimManager;
        System.Collections.Generic.List<SimPlayerAgent> agents = simManager.GetLivingCharacters();
        if (enableAll)
        {
            foreach (SimPlayerAgent agent in agents)
            {
				VisualPlayerAgent visualAgent = blackUnitySim.GetVisualAgent(agent);
                visualAgent.GetComponent<Collider>().enabled = true;
            }
        }
        else
        {
            // Disabling runs before the target is re-enabled, so a target that is itself an agent
            // ends with its collider on; in the reverse order it would be switched off again.
            foreach (SimPlayerAgent agent in agents)
            {
				VisualPlayerAgent visualAgent = blackUnitySim.GetVisualAgent(agent);
                visualAgent.GetComponent<Collider>().enabled = false;
            }
            
            if (!ignoreTargetGameObject)
            {
                GameObject targetGameObject = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;
                if (targetGameObject != null)
                {
                    targetGameObject.GetComponent<Collider>().enabled = true;
                }
            }
        }

        return STATUS.STATE_COMPLETE;
    }
}
