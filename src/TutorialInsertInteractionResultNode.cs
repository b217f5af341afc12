/*
 * Tutorial step that returns running until the interaction manager has an interaction that is
 * playing, then overrides that interaction's result with result and completes.
 */
using UnityEngine;
using BTree;

public partial class TutorialInsertInteractionResultNode : BehaviourTreeNode
{

    public TutorialInsertInteractionResultNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        var interactionManager = BlackcombServiceLocator.Get<InteractionManager>();
        if (interactionManager.Interaction == null || !interactionManager.Interaction.IsPlaying)
        {
            return STATUS.STATE_RUNNING;
        }

        interactionManager.Interaction.OverrrideResult(result);
        return STATUS.STATE_COMPLETE;
    }
}
