namespace Lornetro
{
    // The kicker colours an effect may ask for; TextKickers.GetKickerColor reads these names.
    public static class TextKickerColor
    {
        public const string Critical = "critical";
        public const string Beneficial = "beneficial";
        public const string Detrimental = "detrimental";
        public const string BeneficialSpecial = "beneficial_special";
        public const string DetrimentalSpecial = "detrimental_special";
    }
}
