/*
 * Wraps a Photon ChatClient to connect with custom token authentication, poll the connection on a
 * ticker, and send private messages as JSON-wrapped payloads. The constructor chains the
 * collaborators for incoming messages: the listener hands each private message to the verifier,
 * the verifier's MessageVerified feeds the filter, and the filter's UserMessageVerified feeds the
 * handler. Connect comes before sending, and ChatReady or OnChatReady signals when Photon allows
 * chatting. All collaborator logs funnel into LogCallback.
 */
using System;
using common.x.tinyjson;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

namespace online.common.services.photon
{
    /// <summary>
    ///     A wrapper for ExitGames.Client.Photon.Chat.ChatClient.
    /// 
    ///     This abstracts the Photon specifics and enables more focus on game specific comms.
    /// </summary>
    public sealed class PhotonChatClient
    {
        private ChatClient _chatClient;
        private PhotonChatClientListener _chatClientListener;

        private IPhotonChatUserFilter _photonChatUserFilter;
        private IPhotonServiceTicker _photonServiceTicker;

        private string _chatAppId;
        private string _chatAppVersion;
        private bool _useEncryption;
        private bool _lastCanChat;
        private const int ServiceTickDelayMs = 15;

        public Action OnChatReady = () => {};
        public Action OnDisconnected = () => {};
        public Action OnConnectFailed = () => {};

        public Action<string> LogCallback;

        public PhotonChatClient(string chatAppId, string chatAppVersion, IPhotonChatMessageVerifier photonMessageVerifier,
            IPhotonMessageHandler photonMessageHandler, IPhotonChatUserFilter photonChatUserFilter,
            IPhotonServiceTicker photonServiceTicker, bool useEncryption = false)
        {
            _chatAppId = chatAppId;
            _chatAppVersion = chatAppVersion;
            _useEncryption = useEncryption;
            _photonChatUserFilter = photonChatUserFilter;
            _photonServiceTicker = photonServiceTicker;

            // Plain assignment replaces any delegate already on these members, so each verifier
            // and filter feeds exactly one downstream stage.
            photonMessageVerifier.MessageVerified = photonChatUserFilter.EnqueueUserMessage;
            photonChatUserFilter.UserMessageVerified = photonMessageHandler.ProcessMessage;

            _chatClientListener = new PhotonChatClientListener(photonMessageVerifier);
            _chatClient = new ChatClient(_chatClientListener, ConnectionProtocol.Tcp);

            photonMessageHandler.LogCallback = Log;
            photonMessageVerifier.LogCallback = Log;
            photonChatUserFilter.LogCallback = Log;
            _chatClientListener.LogCallback = Log;
            // Forwards the listener's disconnect to this class's OnDisconnected, read at call time
            // so a later reassignment still takes effect.
            _chatClientListener.OnDisconnected = () =>
            {
                if (OnDisconnected != null)
                {
                    OnDisconnected();
                }
            };
        }

        public bool ChatReady
        {
            get { return _chatClient != null && _chatClient.CanChat; }
        }

        /// <summary>
        /// <para>Connect to Photon and authenticate.</para>
        /// </summary>
        public void Connect(string userId, string authToken)
        {
            // Start up the thread that runs Service() periodically
            _photonServiceTicker.BeginServiceTick();
            // ServiceTick calls ChatClient.Service, which Photon needs called repeatedly to send
            // and receive. Each Connect adds one more subscription, so a second Connect without a
            // Disconnect makes ServiceTick run twice per tick.
            _photonServiceTicker.OnServiceTick += ServiceTick;

            // Passes the local user's own id to the filter before any messages can arrive.
            _photonChatUserFilter.RejectMessagesFrom(userId);

            // attempt to authenticate the user using a token
            var authValues = new AuthenticationValues();
            // Custom authentication sends the uid and token as parameters for the server to check.
            authValues.AuthType = CustomAuthenticationType.Custom;
            authValues.UserId = userId.ToString();
            authValues.AddAuthParameter(PhotonClientKeys.PhotonUid, userId.ToString());
            authValues.AddAuthParameter(PhotonClientKeys.PhotonAuthToken, authToken);

            _chatClient.Connect(_chatAppId, _chatAppVersion, authValues);
        }

        /// <summary>
        /// <para>Disconnect from Photon.</para>
        /// </summary>
        public void Disconnect()
        {
            // Only this client's handler is removed; the ticker itself is not ended here, and
            // Service stops being called for this client.
            _photonServiceTicker.OnServiceTick -= ServiceTick;
            _chatClient.Disconnect();
        }

        private void ServiceTick()
        {
            _chatClient.Service();
            // Fires OnChatReady only when CanChat changes from false to true: over ticks reading
            // false, false, true, true it fires once, on the third, and losing and regaining chat
            // fires it again. It runs on whatever thread the ticker uses, and unlike
            // OnDisconnected it is not null-checked.
            if (!_lastCanChat && _chatClient.CanChat)
            {
                Log("");
                OnChatReady();
            }
            _lastCanChat = _chatClient.CanChat;
        }

        private void Log(string message)
        {
            if (LogCallback != null)
            {
                LogCallback(message);
            }
        }

        /// <summary>
        /// <para>Send a service message to a user.</para>
        /// </summary>
        public bool SendPrivateMessage(string userId, PhotonMessageWrapper messageWrapper)
        {
            string messageJson = JSON.Dump(messageWrapper, EncodeOptions.NoTypeHints);
            return _chatClient.SendPrivateMessage(userId, messageJson, _useEncryption);
        }

        /// <summary>
        /// <para>Send a text message to a user.</para>
        /// </summary>
        public bool SendPrivateMessage(string userId, string messageText)
        {
            PhotonTextMessage message = new PhotonTextMessage()
            {
                Message = messageText
            };

            // IncludePublicProperties is set because Message is a property, whereas the wrapper's
            // members are fields.
            string messageJson = JSON.Dump(message, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);

            PhotonMessageWrapper wrapper = new PhotonMessageWrapper()
            {
                PayloadType = typeof(PhotonTextMessage).ToString(),
                PayloadJson = messageJson
            };

            return SendPrivateMessage(userId, wrapper); 
        }
    }
}
