/*
 * Base for the commands the simulation runs: a subclass supplies its numeric type, Clone and Run,
 * and extends Save and Load with its own fields. Save writes the type, then the version, then the
 * source id. A reader calls LoadCommandType first to choose the subclass, then Load reads the
 * version and source id. CloneCommand adds the shared fields to the subclass's copy, so a copied
 * state sees the same finished flag.
 */
using System.IO;

namespace GARLETOR
{
    public abstract class SimCommand
    {
        public enum Type
        {
            SELECTED = 0,
            SELECTION_CLEARED = 1,
            REPLAY = 2,
            STOP_REPLAY = 3,
            ACTION_SELECTED = 4,
            USE_ABILITY = 5,
            BATTLE_INPUT = 6,
            FINISH_PATH_UPDATED = 7,
        }

        private readonly ushort commandType;
        /// <summary>
        /// Stays -1 when the constructor without a source is used.
        /// </summary>
        public int sourceId = -1;
        public byte version;

        /// <summary>
        /// SimState sets this just before Run, and finished commands are dropped at the end of that
        /// tick.
        /// </summary>
        public bool IsFinished { get; set; }

        protected SimCommand(ushort commandType)
        {
            this.commandType = commandType;
        }

        protected SimCommand(ushort commandType, int sourceId)
        {
            this.commandType = commandType;
            this.sourceId = sourceId;
        }

        public int CommandType
        {
            get { return commandType; }
        }

        protected abstract SimCommand Clone();

        public SimCommand CloneCommand()
        {
            SimCommand clone = Clone();
            clone.version = version;
            clone.IsFinished = IsFinished;
            return clone;
        }

        public abstract void Run(SimManager simManager);

        public static ushort LoadCommandType(BinaryReader br)
        {
            return br.ReadUInt16();
        }

        // The type is written first so that LoadCommandType can pick the command before Load reads the rest.
        public virtual void Save(BinaryWriter bw)
        {
            bw.Write(commandType);
            bw.Write(version);
            bw.Write(sourceId);
        }

        public virtual void Load(BinaryReader br)
        {
            // Reads the same fields in the same order as Save, minus the type that LoadCommandType
            // has already read.
            version = br.ReadByte();
            sourceId = br.ReadInt32();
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
    }
}
