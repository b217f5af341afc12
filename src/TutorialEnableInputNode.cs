/*
 * Tutorial step that turns one kind of input on or off, chosen by mode, and completes on the same
 * Tick. isEnabled goes to one of four places: the input manager, the screen manager's EnableInput
 * or DisableInput, the tutorial manager's collider toggle for the blackboard target, or
 * EasyTouch.SetEnabled.
 */
using UnityEngine;
using BTree;

public partial class TutorialEnableInputNode : BehaviourTreeNode
{
    public bool isEnabled = true;

	public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");

    public TutorialEnableInputNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        // A mode value with no matching case changes nothing and still completes.
        switch (mode)
        {
            case Mode.InputManager:
                BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(isEnabled);
                break;

            case Mode.ScreenManager:
                if (isEnabled)
                {
                    ScreenManager.Instance.EnableInput();
                }
                else
                {
                    ScreenManager.Instance.DisableInput();
                }
                break;

			case Mode.Colliders:
                GameObject targetGameObject = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;
                // With no GameObject under TargetGameObject, the Colliders mode completes without
                // touching any colliders.
                if (targetGameObject == null) return STATUS.STATE_COMPLETE;
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().EnableColliders(targetGameObject, isEnabled);
                break;

            case Mode.EasyTouch:
                EasyTouch.SetEnabled(isEnabled);
                break;


        }

        return STATUS.STATE_COMPLETE;
    }

}
