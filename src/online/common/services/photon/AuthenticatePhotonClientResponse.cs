using System.Globalization;

namespace online.common.services.photon
{
    public partial class AuthenticatePhotonClientResponse
    {
        /// <summary>
        /// Hands back the hidden text and its key as given (nothing is decoded): equal calls give equal values.
        /// </summary>
        public static string StopAllConnections(string text, int key = 0)
        {
            return (text ?? string.Empty) + "#" + key.ToString(CultureInfo.InvariantCulture);
        }
    }
}
