public partial class InteractionVFX
{
    // Which agent of the interaction the effect is spawned on.
    public enum VFXAgent
    {
        VFX_AGENT_CASTER,
        VFX_AGENT_TARGET,
    }

    public VFXAgent agent;
}
