namespace Lornetro
{
    // Data versions by group: the sim's own data (actions, effects) is read at this version.
    public static class SimDataGroups
    {
        public const int Sim = 1;
    }
}
