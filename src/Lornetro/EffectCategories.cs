namespace Lornetro
{
    // Data versions (SimDataManager) that effect definitions are read from.
    public static class EffectCategories
    {
        public const int Other = 1;
    }
}
