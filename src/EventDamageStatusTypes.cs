// Debuff statuses that feed the seal pool.
public static class EventDamageStatusTypes
{
    public const string SealPoolDamageBuff = "SealPoolDamageBuff";
}
