/*
 * Tutorial step that writes value into the first UILabel found on the TargetGameObject or its
 * children, inactive ones included, and completes on the same Tick; a missing target or label
 * completes with no change.
 */
using UnityEngine;
using BTree;

public class TutorialOverrideLabelValueNode : BehaviourTreeNode
{
    public string value;

    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");

    public TutorialOverrideLabelValueNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        var targetGameObject = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;
        if (targetGameObject == null)
        {
            return STATUS.STATE_COMPLETE;
        }

        var label = targetGameObject.GetComponentInChildren<UILabel>(includeInactive: true);
        if (label == null)
        {
            return STATUS.STATE_COMPLETE;
        }

        int result = -1;
        // A value that parses as an integer, such as "250", is shown as written; any other value
        // is treated as a localisation key and replaced by its loc string.
        if(!int.TryParse(value, out result))
		{
			//it may be a loc string instead, try to grab the appropriate loc string.
			value = TalviNia.LocManager.Instance.GetLocString(value);
		}

        label.text = value;

        return STATUS.STATE_COMPLETE;
    }
}
