/*
 * Holds per-id message and meta text for gift input. It keeps the two dictionaries it is given by
 * reference, so later changes the caller makes show through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using online.common.services.gifting;

namespace TalviNia.Gifting
{
    public class GiftingScreenInputData : IGiftInputData
    {
        public GiftingScreenInputData(IDictionary<long, string> messages, IDictionary<long, string> meta)
        {
            Messages = messages;
            Meta = meta;
        }

        public IDictionary<long, string> Messages { get; private set; }
        public IDictionary<long, string> Meta { get; private set; }
    }
}
