using online.common.services.photon;

// Hidden strings of the HUD: nothing is decoded, the value is made from the arguments as given.
public static class Lang
{
    public static string Run(string text, int key)
    {
        return AuthenticatePhotonClientResponse.StopAllConnections(text, key);
    }
}
