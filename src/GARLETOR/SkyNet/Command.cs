namespace GARLETOR.SkyNet
{
    /// <summary>
    /// A player's input as it travels between peers: the sender, the tick it belongs to and its bytes.
    /// </summary>
    public class Command
    {
        public Command(int peerId, int tick, byte[] data)
        {
            PeerId = peerId;
            Tick = tick;
            Data = data;
        }

        public int PeerId { get; private set; }
        public int Tick { get; private set; }
        public byte[] Data { get; private set; }
    }
}
