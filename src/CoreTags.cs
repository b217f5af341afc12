// Unity tags and object names that the VFX code looks for.
public static class CoreTags
{
    // Tag of effect prefabs spawned only at high VFX quality.
    public const string VFX_HQ = "VFX_HQ";

    // Object switch name that stands for "no visual effect".
    public const string NONE_VISUAL_EFFECT = "None";
}
