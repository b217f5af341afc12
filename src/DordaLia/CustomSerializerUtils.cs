/*
 * Writes and reads a string-to-string dictionary in a binary layout, and raises
 * DeserializationException when a read finds malformed data. The write and read methods must
 * mirror each other byte for byte: a presence byte, an Int32 count, then for each entry a
 * length-prefixed key, a presence byte and an optional value. A null dictionary reads back as
 * null, and so does a null value.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DordaLia
{
    public static class CustomSerializerUtils
    {
        /// <summary>
        /// Raised when binary data does not read back as the type it should hold.
        /// </summary>
        public class DeserializationException : Exception
        {
            public DeserializationException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Writes a presence byte (0 for null), then the count and each key and value (each with its own presence byte).
        /// </summary>
        public static void SerializeStringStringDictionary(BinaryWriter s, Dictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                s.Write((byte)0);
                return;
            }

            s.Write((byte)1);
            s.Write(dictionary.Count);
            foreach (KeyValuePair<string, string> kvp in dictionary)
            {
                // Keys get no presence byte because Dictionary keys cannot be null.
                s.Write(kvp.Key);
                if (kvp.Value != null)
                {
                    s.Write((byte)1);
                    s.Write(kvp.Value);
                }
                else
                {
                    s.Write((byte)0);
                }
            }
        }

        public static Dictionary<string, string> DeserializeStringStringDictionary(BinaryReader s)
        {
            byte present = s.ReadByte();
            if (present == 0)
            {
                return null;
            }
            // Only 0 and 1 are valid, so any other byte means the stream is not at a dictionary.
            if (present != 1)
            {
                throw new DeserializationException("Bad presence byte " + present + " for a string dictionary");
            }

            int count = s.ReadInt32();
            // Negative counts are rejected here because the Dictionary capacity constructor would
            // throw on them.
            if (count < 0)
            {
                throw new DeserializationException("Bad count " + count + " for a string dictionary");
            }

            Dictionary<string, string> dictionary = new Dictionary<string, string>(count);
            for (int i = 0; i < count; i++)
            {
                string key = s.ReadString();
                string value = s.ReadByte() != 0 ? s.ReadString() : null;
                // Indexer assignment is used rather than Add, so a repeated key keeps its last
                // value instead of throwing.
                dictionary[key] = value;
            }
            return dictionary;
        }
    }
}
