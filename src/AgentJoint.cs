// The joints of a character that effects and UI attach to.
public enum AgentJoint
{
    ROOT,
    TORSO,
    HEAD,
    HEALTHBAR_JOINT,
}
