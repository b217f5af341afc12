/*
 * Reads one command log entry: an optional frame index, then a type code that selects one of seven
 * command classes, whose instance reads its own payload.
 */
namespace Lornetro
{
	using GARLETOR;
	using System.IO;

	public class BlackSimCommandLogEntry : SimCommandLogEntry
	{
		public BlackSimCommandLogEntry()
		{
		}

		public BlackSimCommandLogEntry(ushort frameIndex, SimCommand command) : base(frameIndex, command)
		{
		}

		public override bool Load(BinaryReader br, bool isFrameIndexed = true)
		{
			// The frame index is read only when the caller says the entries are frame-indexed, and
			// skipping it shifts every later field read.
			if (isFrameIndexed)
			{
				this.frameIndex = br.ReadUInt16();
			}
			ushort commandType = SimCommand.LoadCommandType(br);
			switch ((SimCommandType) commandType)
			{
			case SimCommandType.ChooseAction:
				this.command = new SimCommandChooseAction();
				break;

			case SimCommandType.ResultInteraction:
				this.command = new SimCommandResultInteraction();
				break;

			case SimCommandType.SelectTarget:
				this.command = new SimCommandSelectTarget();
				break;

			case SimCommandType.AutoPlaySelectTarget:
				this.command = new SimCommandAutoplaySelectTarget();
				break;

			case SimCommandType.SwapAgent:
				this.command = new SimCommandSwapMainAgent();
				break;

			case SimCommandType.Autoplay:
				this.command = new SimCommandAutoplay(true);
				break;

			case SimCommandType.QuitGame:
				this.command = new SimCommandQuitGame();
				break;
			}
			// If no case matches and no command was set before, no payload is read and false is
			// returned.
			if (this.command != null)
			{
				this.command.Load(br);
				return true;
			}
			return false;
		}
	}
}
