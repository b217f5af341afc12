/*
 * Receives Photon chat callbacks, logging most of them, and turns two of them into work. Private
 * messages are parsed from JSON into a PhotonMessageWrapper and queued on the verifier. Custom
 * authentication data is parsed into AuthenticationData, whose PublicChatrooms go to
 * OnAuthenticationResponseSuccess. Disconnects are forwarded through OnDisconnected, while channel
 * messages, status updates and subscription results are ignored.
 */
using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using common.x.tinyjson;
using System.Collections.Generic;

namespace online.common.services.photon
{
    /// <summary>
    ///     Handles various connection events.
    /// </summary>
    internal class PhotonChatClientListener : IChatClientListener
    {
        private IPhotonChatMessageVerifier _photonMessageVerifier;

        /// <summary>
        /// Called without a null check, so it must stay non-null; PhotonChatClient sets it to its
        /// own Log.
        /// </summary>
        public Action<string> LogCallback = (_) => { };
        public Action<Dictionary<string, string>> OnAuthenticationResponseSuccess = (_) => { };

        public Action OnDisconnected = () => { };

        public PhotonChatClientListener(IPhotonChatMessageVerifier photonMessageVerifier)
        {
            _photonMessageVerifier = photonMessageVerifier;
        }

        #region IChatClientListener implementation
        void IChatClientListener.DebugReturn(DebugLevel level, string message)
        {
            LogCallback("DEBUG RETURN: " + message);
        }

        void IChatClientListener.OnChatStateChange(ChatState state)
        {
            LogCallback("CHAT STATE CHANGE: " + ReflectionCache.Instance.EnumToString<ChatState>(state));
        }

        void IChatClientListener.OnConnected()
        {
            LogCallback("ON CONNECTED");
        }

        void IChatClientListener.OnDisconnected()
        {
            LogCallback("ON DISCONNECTED");
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }

        void IChatClientListener.OnGetMessages(string channelName, string[] senders, object[] messages)
        {
        }

        void IChatClientListener.OnPrivateMessage(string sender, object message, string channelName)
        {
            LogCallback("ON PRIVATE MESSAGE: " + string.Format("Sender: {0}, Channel: {1}", sender, channelName));

            // The message is expected as a JSON string; the parsed wrapper is queued on the
            // verifier together with the sender id rather than handled here.
            PhotonMessageWrapper privateMessageObject = JSON.Load(message as string).Make<PhotonMessageWrapper>();

            _photonMessageVerifier.EnqueueMessage(sender, privateMessageObject);
        }

        void IChatClientListener.OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
        }

        void IChatClientListener.OnSubscribed(string[] channels, bool[] results)
        {
        }

        void IChatClientListener.OnUnsubscribed(string[] channels)
        {
        }

        void IChatClientListener.OnCustomAuthenticationDataReceived(object data)
        {
            // A payload of any other type ends authentication handling with an ArgumentException
            // after logging.
            var chatData = data as Dictionary<string, object>;

            if (chatData == null)
            {
                string error = "Invalid data (not Dictionary<string, object>)";
                LogCallback(error);
                throw new ArgumentException(error);
            }

            // The indexer throws KeyNotFoundException if the Message key is absent; the following
            // check catches a value that is present but not a string.
            var messageJson = chatData[PhotonClientKeys.Message] as string;

            if (messageJson == null)
            {
                string error = "Invalid data (no 'Message' or not string type)";
                LogCallback(error);
                throw new ArgumentException(error);
            }

            var message = JSON.Load(messageJson).Make<AuthenticatePhotonClientResponse.AuthenticationData>();

            LogCallback("OnCustomAuth: " + messageJson);

            // Only PublicChatrooms is passed on; PrivateChatrooms and RestrictedChatrooms are
            // parsed but dropped here.
            OnAuthenticationResponseSuccess(message.PublicChatrooms);
        }
        #endregion IChatClientListener implementation
    }
}
