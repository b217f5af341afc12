/*
 * Records a session's external commands together with its random seed, so the session can be
 * stored as bytes. Save writes the format number, the seed, the game's data from
 * SaveGameSpecificData, the entry count and then each entry with its frame index. Load reads back
 * only the format number and the seed.
 */
using System.Collections.Generic;
using System.IO;

namespace GARLETOR
{
    public abstract class SimCommandLog
    {
        private const int kFormatVersion = 1;

        protected List<SimCommandLogEntry> entries;

        public int randomSeed;

        protected SimCommandLog()
        {
            entries = new List<SimCommandLogEntry>();
        }

        /// <summary>
        /// The size only reserves list capacity; the log still starts empty.
        /// </summary>
        protected SimCommandLog(int size)
        {
            entries = new List<SimCommandLogEntry>(size);
        }

        public void Add(SimCommandLogEntry entry)
        {
            entries.Add(entry);
        }

        public virtual void SaveGameSpecificData(BinaryWriter bw)
        {
        }

        public void Save(BinaryWriter bw)
        {
            bw.Write(kFormatVersion);
            bw.Write(randomSeed);
            SaveGameSpecificData(bw);
            bw.Write(entries.Count);
            for (int i = 0; i < entries.Count; i++)
            {
                entries[i].Save(bw, true);
            }
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(stream);
                Save(bw);
                bw.Flush();
                return stream.ToArray();
            }
        }

        // Reads the header written by Save; the game's log reads its own data and the entries after it.
        public virtual bool Load(BinaryReader br, SimManager simManager)
        {
            int formatVersion = br.ReadInt32();
            randomSeed = br.ReadInt32();
            // False when the stored format number differs from kFormatVersion; the seed is read
            // and kept either way.
            return formatVersion == kFormatVersion;
        }
    }
}
