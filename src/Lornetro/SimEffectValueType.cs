namespace Lornetro
{
    // How an effect's value is read: as an amount, or as a percent.
    public static class SimEffectValueType
    {
        public const string Amount = "Amount";
        public const string Percent = "Percent";
    }
}
