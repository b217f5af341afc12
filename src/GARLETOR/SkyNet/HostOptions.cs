namespace GARLETOR.SkyNet
{
    /// <summary>
    /// How a hosted room is made: listed for others to join or not, and how many players it takes (0: no limit).
    /// </summary>
    public class HostOptions
    {
        public bool isPublic = true;
        public int maxPlayers;
    }
}
