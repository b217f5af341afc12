/*
 * Forwards chat messages to UserMessageVerified unless the sender was added through
 * RejectMessagesFrom. The rejected set only grows, because no method removes a user. Each dropped
 * message raises RejectedMessagesCount and is logged through LogCallback, which defaults to a
 * no-op.
 */
using System;
using System.Collections.Generic;

namespace online.common.services.photon
{
    /// <summary>
    /// Lets through the messages of every user but those it was told to reject.
    /// </summary>
    public class PhotonChatUserFilter : IPhotonChatUserFilter
    {
        /// <summary>
        /// Being a set, it ignores a second rejection of the same user; the count of rejected
        /// messages is unaffected.
        /// </summary>
        private readonly HashSet<string> _rejectedUserIds = new HashSet<string>();

        public PhotonChatUserFilter()
        {
            LogCallback = (_) => { };
        }

        public Action<string, PhotonMessageWrapper> UserMessageVerified { get; set; }

        public int RejectedMessagesCount { get; private set; }

        public Action<string> LogCallback { get; set; }

        public void RejectMessagesFrom(string userId)
        {
            _rejectedUserIds.Add(userId);
        }

        public void EnqueueUserMessage(string userId, PhotonMessageWrapper messageWrapper)
        {
            if (_rejectedUserIds.Contains(userId))
            {
                RejectedMessagesCount++;
                LogCallback("PhotonChatUserFilter: rejected a message from " + userId);
                return;
            }
            // Forwarding needs a subscriber; without one, an allowed message is lost and is not
            // counted.
            if (UserMessageVerified != null)
            {
                UserMessageVerified(userId, messageWrapper);
            }
        }
    }
}
