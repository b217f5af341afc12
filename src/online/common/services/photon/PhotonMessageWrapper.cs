/*
 * Envelope sent over Photon chat: PayloadType names the payload's type, and PayloadJson holds its
 * JSON.
 */
namespace online.common.services.photon
{
    public class PhotonMessageWrapper
    {
        public string PayloadType;
        public string PayloadJson;
        public string Command;
    }
}
