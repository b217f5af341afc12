// Which agent an effect is placed on: the one it belongs to, the caster, or the one it hits.
public enum VFXTargetAgentType
{
    Default,
    CasterSource,
    AffectedTarget,
}
