using System;

public partial class VFXInfo
{
    // When the effect plays, and on which joint of the character.
    public CallType callType;
    public AgentJoint joint = AgentJoint.TORSO;
    public VFXTargetAgentType vfxTargetAgentType;
}
