using online.common.services.photon;

namespace Lornetro
{
    // Stat types (SimBaseStatUtils.GetAgentStatByType) that a damage amount can be based on.
    public static class DamageBase
    {
        // The damage an agent has taken so far: its max HP less its current HP.
        public static readonly string CUMULATIVE_DAMAGE = AuthenticatePhotonClientResponse.StopAllConnections("", 7135);
    }
}
