using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a character's joints among its bones by name, once, so that effects and health bars can be placed on them.
/// </summary>
public class AnimBoneCache : MonoBehaviour
{
    private Dictionary<AgentJoint, Transform> joints;

    public static string GetJointName(AgentJoint joint)
    {
        switch (joint)
        {
            case AgentJoint.TORSO:
                return "joint_torso";
            case AgentJoint.HEAD:
                return "joint_head";
            case AgentJoint.HEALTHBAR_JOINT:
                return "joint_healthbar";
            default:
                return "joint_root";
        }
    }

    void Awake()
    {
        CacheJoints();
    }

    private void CacheJoints()
    {
        joints = new Dictionary<AgentJoint, Transform>();
        foreach (AgentJoint joint in System.Enum.GetValues(typeof(AgentJoint)))
        {
            Transform found = FindDeep(transform, GetJointName(joint));
            joints[joint] = found != null ? found : transform;
        }
    }

    private static Transform FindDeep(Transform parent, string name)
    {
        if (parent.name == name)
        {
            return parent;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform found = FindDeep(parent.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // The joint's transform; the character's own transform when it has no such bone.
    public Transform GetJoint(AgentJoint joint)
    {
        if (joints == null)
        {
            CacheJoints();
        }
        return joints[joint];
    }
}
