/*
 * Decodes verified chat payloads into typed messages and raises one event per known type. Two sets
 * split registered types by origin: PhotonAdminTextMessage counts as a server type and
 * PhotonTextMessage as a user type. IsUserMessageType and IsServerMessageType check a PayloadType
 * string against these sets, and ProcessMessage dispatches on that same string.
 */
using System;
using System.Collections.Generic;
using common.x.tinyjson;
using common.x.tinyjson.types;

namespace online.common.services.photon
{
    public class PhotonMessageHandler : IPhotonMessageHandler
    {
        /// <summary>
        // Register all handlers here
        /// </summary>
        public Action<PhotonAdminTextMessage> OnPhotonAdminTextMessage = (_) => { };
        public Action<PhotonTextMessage> OnPhotonTextMessage = (_) => { };

        /// <summary>
        /// Register and unregister Types here
        /// </summary>

        #region Message Type Registration

        private readonly HashSet<Type> _messageTypesFromServer = new HashSet<Type>
        {
            typeof(PhotonAdminTextMessage)
        };

        private readonly HashSet<Type> _messageTypesFromUser = new HashSet<Type>
        {
            typeof(PhotonTextMessage)
        };

        #endregion Message Type Registration

        public Action<string> LogCallback { get; set; }

        public PhotonMessageHandler()
        {
            LogCallback = (_) => { };
        }

        public bool IsUserMessageType(string messageType)
        {
            // Type.GetType resolves the full name given in PayloadType; an unknown name returns
            // null, which is in neither set, so the answer is false.
            Type type = Type.GetType(messageType);
            return _messageTypesFromUser.Contains(type);
        }

        public bool IsServerMessageType(string messageType)
        {
            Type type = Type.GetType(messageType);
            return _messageTypesFromServer.Contains(type);
        }

        /// <summary>
        /// userId is used only in the log line.
        /// </summary>
        public void ProcessMessage(string userId, PhotonMessageWrapper messageWrapper)
        {
            // The payload is parsed before its type is checked, so a wrapper of an unknown type is
            // parsed and then dropped with no event or log line.
            Variant messageJson = JSON.Load(messageWrapper.PayloadJson);

            if (messageWrapper.PayloadType == typeof(PhotonAdminTextMessage).ToString())
            {
                PhotonAdminTextMessage message = messageJson.Make<PhotonAdminTextMessage>();
                LogCallback(string.Format("PhotonMessageHandler: MessageType: {0}, UserId: {1}, Message: {2}",
                    messageWrapper.PayloadType, userId, message.Message));

                OnPhotonAdminTextMessage(message);
            }
            else if (messageWrapper.PayloadType == typeof(PhotonTextMessage).ToString())
            {
                PhotonTextMessage message = messageJson.Make<PhotonTextMessage>();
                LogCallback(string.Format("PhotonMessageHandler: MessageType: {0}, UserId: {1}, Message: {2}",
                    messageWrapper.PayloadType, userId, message.Message));

                OnPhotonTextMessage(message);
            }
        }
    }
}
