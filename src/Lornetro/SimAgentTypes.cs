namespace Lornetro
{
    public enum SimAgentTypes
    {
        Regular,
        Primary,
        Boss,
        Ally,
        Enemy,
        Hero,
        Fighter,
        Challenger,
        PlayerChallenger,
        Eddie,
        Assassin,
        Conjuror,
        Player = Eddie,
        Player1 = Eddie,
    }
}
