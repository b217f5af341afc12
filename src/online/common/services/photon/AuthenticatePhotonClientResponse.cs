using System.Globalization;

namespace online.common.services.photon
{
    public partial class AuthenticatePhotonClientResponse
    {
        /// <summary>
        /// Hands back the hidden text and its key as given (nothing is decoded): equal calls give equal values.
        /// </summary>
        public static string StopAllConnections(string text, int key)
        {
            return (text ?? string.Empty) + "#" + key.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Hands back the hidden text as given (nothing is decoded).
        /// </summary>
        public static string StopAllConnections(string text)
        {
            return text ?? string.Empty;
        }
    }
}
