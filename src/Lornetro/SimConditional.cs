namespace Lornetro
{
    /// <summary>
    /// Conditions of the sim data.
    /// </summary>
    public static class SimConditional
    {
        // Comparison operators; a lookup given one as its data version reads the default data (version 1).
        public static class Operator
        {
            public const int Equal = 1;
        }
    }
}
