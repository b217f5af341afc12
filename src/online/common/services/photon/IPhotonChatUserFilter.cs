using System;

namespace online.common.services.photon
{
    /// <summary>
    /// Public interface definition for a photon chat message user filter.
    /// </summary>
    public interface IPhotonChatUserFilter
    {
        /// <summary>
        /// Enqueues a new message for verification under the hood.
        /// </summary>
        /// <param name="userId">The UserId sending the user message.</param>
        /// <param name="messageWrapper">The PhotonMessageWrapper to be verified.</param>
        void EnqueueUserMessage(string userId, PhotonMessageWrapper messageWrapper);

        /// <summary>
        /// Callback invoked when a user message has been verified as allowed to pass.
        /// </summary>
        Action<string, PhotonMessageWrapper> UserMessageVerified { get; set; }

        /// <summary>
        /// Rejects all user messages from the given unverifiable user.
        /// </summary>
        /// <param name="userId">The UserId being rejected.</param>
        void RejectMessagesFrom(string userId);

        /// <summary>
        /// The count of rejected messages.
        /// </summary>
        int RejectedMessagesCount { get; }

        /// <summary>
        /// Callback for logging.
        /// </summary>
        Action<string> LogCallback { get; set; }
    }
}
