// The armor types a boss's anchored info panel shows: the segmented one broken hit by hit, and the one
// that soaks damage by amount.
public static class GARLETOR_MayhemGameStage
{
    public const string PhysicalArmorSpringName = SimArmorType.byHitCount;
    public const string AdaptiveArmorSpringName = SimArmorType.bySoakDamage;
}
