/*
 * Contracts for the chat authentication and user-status endpoints. AuthenticatePhotonClientRequest
 * sends a numeric userId and a token on GET /authenticatechatclient. The response carries a
 * ResultCode drawn from the Result constants, plus a Message, Data and a Nickname.
 * AuthenticationData is the shape PhotonChatClientListener parses out of the Message entry of
 * Photon's custom authentication data.
 */
using System.Collections.Generic;

namespace online.common.services.photon
{
    [RhRoute("/authenticatechatclient", "GET")]
    public class AuthenticatePhotonClientRequest
    {
        public long userId { get; set; }
        public string authToken { get; set; }
    }

    public partial class AuthenticatePhotonClientResponse
    {
        public class AuthenticationData
        {
            public Dictionary<string, string> PublicChatrooms { get; set; }
            public Dictionary<string, string> PrivateChatrooms { get; set; }
            public List<string> RestrictedChatrooms { get; set; }
        }

        public string Message { get; set; }
        public int ResultCode { get; set; }
        public string UserId { get; set; }
        public Dictionary<string, object> Data { get; set; }
        public string Nickname { get; set; }

        public static class Result
        {
            /// <summary>
            /// Zero means authentication has not finished; only 1 reports success.
            /// </summary>
            public const int AuthenticationIncomplete = 0;
            public const int AuthenticationSuccessful = 1;
            public const int AuthenticationFailedWrongCredentials = 2;
            public const int InvalidParameters = 3;
        }
    }

    [RhRoute("/verifychatusercharacterstatus", "POST")]
    public class VerifyChatUserCharacterStatusRequest
    {
        public long[] userIds { get; set; }
    }

    public class VerifyChatUserCharacterStatusResponse
    {
        public long[] userIds { get; set; }
        public int[] chatPermissions { get; set; }
    }
}
