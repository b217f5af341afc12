namespace online.common.services.photon
{
    // Names shared with the networked battle objects; SPAWN_COIN is the tag of a tappable spawned coin.
    public static class RpcServiceName
    {
        public const string SPAWN_COIN = "SpawnCoin";
    }
}
