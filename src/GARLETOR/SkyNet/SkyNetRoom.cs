/*
 * Describes one Photon room in a form the game can list.
 */
namespace GARLETOR.SkyNet
{
    public class SkyNetRoom
    {
        public string Id;
        public int PlayerCount;
        public int MaxPlayers;
        public bool IsPublic;
    }
}
