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
        // The data's Eddie is the team's primary agent (its death is the team's).
        Eddie = Primary,
        Assassin = PlayerChallenger + 2,
        Conjuror,
        Player = Eddie,
        Player1 = Eddie,
    }
}
