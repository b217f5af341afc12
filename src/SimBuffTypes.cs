// Buff statuses that effects single out.
public static class SimBuffTypes
{
    public const string Invigorated = "Invigorated";
}
