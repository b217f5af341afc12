/*
 * Creates simulation events whose int type comes from a Type value, carrying either a payload
 * built from an id or one supplied by the caller.
 */
using System;
using GARLETOR;

namespace Lornetro
{
    public partial class BlackSimEvent : SimEvent
    {
        public BlackSimEvent(Type type, SimObject source, SimObject target, int payloadId = 0)
            : base((int)type, source, target)
        {
            payload = new EventPayload
            {
                id = payloadId
            };
        }

        public BlackSimEvent(Type type, SimObject source, SimObject target, EventPayload payload)
            : base((int)type, source, target)
        {
            this.payload = payload;
        }
    }
}
