/// <summary>
/// Six target affinities; Any comes first, so it has value zero.
/// </summary>
public enum EnumTargetAffinity
{
    Any,
    Physical,
    Magical,
    True,
    Healing,
    DelayedHealing,
}
