/*
 * Declares the LZ match-finder contract: an input window over a stream that is read by index,
 * extended by a finder that is sized by Create, reports matches and skips positions.
 */
using System;
using System.Security.Cryptography;

namespace online.contrib.SevenZip.Compression.LZ
{
    interface IInWindowStream
    {
        void SetStream(System.IO.Stream inStream);
        void Init();
        void ReleaseStream();
        Byte GetIndexByte(Int32 index);
        UInt32 GetMatchLen(Int32 index, UInt32 distance, UInt32 limit);
        UInt32 GetNumAvailableBytes();
    }

    interface IMatchFinder : IInWindowStream
    {
        void Create(UInt32 historySize, UInt32 keepAddBufferBefore,
            UInt32 matchMaxLen, UInt32 keepAddBufferAfter);
        /// <summary>
        /// In the LZMA SDK, fills distances with length and distance pairs and returns how many
        /// values it wrote.
        /// </summary>
        UInt32 GetMatches(UInt32[] distances);
        void Skip(UInt32 num);
    }
}
