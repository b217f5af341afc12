using System;

namespace online.common.services.photon
{
    /// <summary>
    /// Public interface definition for a photon chat message validator.
    /// </summary>
    public interface IPhotonChatMessageVerifier
    {
        /// <summary>
        /// Enqueues a new message for verification under the hood.
        /// </summary>
        /// <param name="userId">The UserId sending the user message.</param>
        /// <param name="messageWrapper">The PhotonMessageWrapper to be verified.</param>
        void EnqueueMessage(string userId, PhotonMessageWrapper messageWrapper);

        /// <summary>
        /// Callback invoked when a message has been successfully verified.
        /// </summary>
        Action<string, PhotonMessageWrapper> MessageVerified { get; set; }

        /// <summary>
        /// The count of rejected messages.
        /// </summary>
        int RejectedMessagesCount { get; }

        /// <summary>
        /// The callback for logging.
        /// </summary>
        Action<string> LogCallback { get; set; }
    }
}
