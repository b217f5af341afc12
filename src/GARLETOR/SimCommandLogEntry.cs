using System.IO;

namespace GARLETOR
{
    public abstract class SimCommandLogEntry
    {
        // Command types that ask the sim to run again while a player is choosing; their numbers are
        // those of the game's commands that set an action's target and that change it.
        public enum CommandTypes
        {
            SetTarget = 0,
            TargetingUpdate = 2,
        }

        public ushort frameIndex;
        public SimCommand command;

        protected SimCommandLogEntry()
        {
        }

        protected SimCommandLogEntry(ushort frameIndex, SimCommand command)
        {
            this.frameIndex = frameIndex;
            this.command = command;
        }

        public virtual void Save(BinaryWriter bw, bool isFrameIndexed = true)
        {
            if (isFrameIndexed)
            {
                bw.Write(frameIndex);
            }
            command.Save(bw);
        }

        public abstract bool Load(BinaryReader br, bool isFrameIndexed = true);
    }
}
