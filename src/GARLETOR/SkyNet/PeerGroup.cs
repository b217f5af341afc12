using System.Collections.Generic;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// The peers of the room, in the order they joined (the first is the host).
    /// </summary>
    public class PeerGroup
    {
        public readonly List<Peer> Peers = new List<Peer>();

        public Peer Find(int id)
        {
            for (int i = 0; i < Peers.Count; i++)
            {
                if (Peers[i].Id == id)
                {
                    return Peers[i];
                }
            }
            return null;
        }
    }
}
