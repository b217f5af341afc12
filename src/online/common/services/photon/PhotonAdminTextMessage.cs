namespace online.common.services.photon
{
    /// <summary>
    /// Chat message, served by the server
    /// </summary>
    public class PhotonAdminTextMessage {
        public string Message { get; set; }
    }
}
