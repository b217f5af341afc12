namespace Lornetro
{
    public static class SimLogicData
    {
        // Data versions (SimDataManager) that the battle logic reads its definitions from.
        public enum Type
        {
            Ability = 1,
            Quest = 1,
        }
    }
}
