/*
 * Restores a simulation command log. The stream holds the base log data, then the scenario data,
 * then an entry count and that many entries.
 */
namespace Lornetro
{
	using GARLETOR;
	using System.IO;

	public class BlackSimCommandLog : SimCommandLog
	{
		public SimScenarioData scenarioData;

		public BlackSimCommandLog()
		{
		}

		public BlackSimCommandLog(int size) : base(size)
		{
		}

		public override void SaveGameSpecificData(BinaryWriter bw)
		{
			this.scenarioData.Save(bw);
		}

		public override bool Load(BinaryReader br, SimManager simManager)
		{
			base.Load(br, simManager);
			BlackSimManager manager = simManager as BlackSimManager;
			this.scenarioData = new SimScenarioData(br, manager.dataManager);
			// The count is read once; zero or a negative value loads no entries.
			for (int i = br.ReadInt32(); i > 0; i--)
			{
				SimCommandLogEntry item = new BlackSimCommandLogEntry();
				base.Add(item);
				// Each entry is added before it loads, so a failed load returns false and leaves
				// that entry in the log.
				if (!item.Load(br, true))
				{
					return false;
				}
			}
			return true;
		}
	}
}
