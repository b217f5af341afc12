using System.Collections.Generic;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// Handles the game's messages of the current multiplayer state; true when the message was handled.
    /// </summary>
    public class MessageHandler
    {
        protected SkyNetManager skyNetManager;

        public MessageHandler(SkyNetManager skyNetManager)
        {
            this.skyNetManager = skyNetManager;
        }

        public virtual bool HandleMessage(byte code, Dictionary<object, object> content, int senderId)
        {
            return false;
        }
    }
}
