namespace GARLETOR
{
    /// <summary>
    /// The codes of SkyNet's own messages; the game's messages use codes from 100 on.
    /// </summary>
    public enum MessageCode : byte
    {
        Tick = 1,
        GameReady = 2,
        StartRound = 3,
        PeerName = 4,
        Desync = 5,
        Command = 6
    }
}
