using System;

namespace online.common.services.photon
{
    /// <summary>
    /// Public interface for a photon message handler.
    /// </summary>
    public interface IPhotonMessageHandler
    {
        /// <summary>
        /// Checks whether a given message type is supported server side.
        /// </summary>
        /// <param name="messageType">The message type to check.</param>
        bool IsServerMessageType(string messageType);

        /// <summary>
        /// Checks whether a given message type is supported client side.
        /// </summary>
        /// <param name="messageType">The message type to check.</param>

        bool IsUserMessageType(string messageType);

        /// <summary>
        /// Takes an incoming PhotonMessageWrapper from the specified user and handles it.
        /// </summary>
        /// <param name="userId">The UserId representing the sender.</param>
        /// <param name="messageWrapper">The PhotonMessageWrapper being processed.</param>
        void ProcessMessage(string userId, PhotonMessageWrapper messageWrapper);

        /// <summary>
        /// The log callback for this service.
        /// </summary>
        Action<string> LogCallback { get; set; }
    }
}
