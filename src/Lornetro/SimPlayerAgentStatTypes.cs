namespace Lornetro
{
    // The agent stats that effects may read or change.
    public static class SimPlayerAgentStatTypes
    {
        public const string HP = "HP";
        public const string ATK = "ATK";
        public const string DEF = "DEF";
        public const string AP = "AP";
        public const string MR = "MR";
        public const string SP = "SP";
    }
}
