/// <summary>
/// Lets a target type pick its agent by forwarding the current, source and target agents to
/// FXAssetLinkage.
/// </summary>
public static class VFXTargetAgentTypeExtensions
{
    public static VisualPlayerAgent GetVFXTargetAgent(this VFXTargetAgentType targetType, VisualPlayerAgent current, VisualPlayerAgent source, VisualPlayerAgent target)
    {
        return FXAssetLinkage.GetVFXTargetAgent(targetType, current, source, target);
    }
}
