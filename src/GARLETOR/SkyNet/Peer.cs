namespace GARLETOR.SkyNet
{
    /// <summary>
    /// A player of the session: its actor id in the room, its name, and how many ticks it has sent.
    /// </summary>
    public class Peer
    {
        public Peer(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; internal set; }
        public string Name { get; set; }
        public int TickCount { get; set; }
        public bool IsGameReady { get; set; }
    }
}
