namespace online.common.services.photon
{
    /// <summary>
    /// Chat message, served between Players
    /// </summary>
    public class PhotonTextMessage
    {
        public string Message { get; set; }
    }
}
