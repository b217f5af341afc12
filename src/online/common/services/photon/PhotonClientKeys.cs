namespace online.common.services.photon
{
    /// <summary>
    ///     Keys of the chat client's custom authentication: its parameters are the fields of
    ///     AuthenticatePhotonClientRequest, and its data carries AuthenticatePhotonClientResponse.Message.
    /// </summary>
    public static class PhotonClientKeys
    {
        public const string PhotonUid = "userId";
        public const string PhotonAuthToken = "authToken";
        public const string Message = "Message";
    }
}
