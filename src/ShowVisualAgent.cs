// Which characters a camera shows while it is active; the others are hidden.
public enum ShowVisualAgent
{
    None,
    Caster,
    Target,
    CasterAndTarget,
}
