/*
 * Checks each chat message when it is enqueued and forwards it at once; nothing is stored. A
 * message passes only if it is non-null and its payload type is one the handler accepts as a user
 * or a server type. Passing messages go to MessageVerified, while each rejected one raises
 * RejectedMessagesCount and is logged.
 */
using System;

namespace online.common.services.photon
{
    /// <summary>
    /// Lets through the chat messages of a type the message handler handles, from users or from the server, and
    /// counts the rest as rejected.
    /// </summary>
    public class PhotonChatMessageVerifier : IPhotonChatMessageVerifier
    {
        private readonly IPhotonMessageHandler _photonMessageHandler;

        public PhotonChatMessageVerifier(IPhotonMessageHandler photonMessageHandler)
        {
            _photonMessageHandler = photonMessageHandler;
            // The no-op default lets the rejection path log without a null check, as long as
            // callers never set LogCallback to null.
            LogCallback = (_) => { };
        }

        public Action<string, PhotonMessageWrapper> MessageVerified { get; set; }

        public int RejectedMessagesCount { get; private set; }

        public Action<string> LogCallback { get; set; }

        public void EnqueueMessage(string userId, PhotonMessageWrapper messageWrapper)
        {
            // The null checks run first, so the handler is never asked about a null payload type;
            // a type passes if either handler check is true.
            if (messageWrapper == null || messageWrapper.PayloadType == null
                || !(_photonMessageHandler.IsUserMessageType(messageWrapper.PayloadType) || _photonMessageHandler.IsServerMessageType(messageWrapper.PayloadType)))
            {
                // The count only grows; nothing in this class resets it.
                RejectedMessagesCount++;
                LogCallback("PhotonChatMessageVerifier: rejected a message of unknown type from " + userId);
                return;
            }
            // With no subscriber, a verified message is dropped silently and is not counted as
            // rejected.
            if (MessageVerified != null)
            {
                MessageVerified(userId, messageWrapper);
            }
        }
    }
}
