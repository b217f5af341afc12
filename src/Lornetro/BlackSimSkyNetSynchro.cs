/*
 * Bridges the SkyNet network manager to the simulation: local SkyNet ticks are forwarded to the
 * adapter's OnTick event, and incoming network commands are read from their byte payload into sim
 * commands.
 */
using System.IO;
using GARLETOR;
using GARLETOR.SkyNet;

namespace Lornetro
{
	public class BlackSimSkyNetSynchro : SimSkyNetAdapter
	{
		public BlackSimSkyNetSynchro(SkyNetManager skyNetManager) 
			: base(skyNetManager)
		{
			// This subscription is removed in Dispose; the null check there covers a manager that
			// is no longer set.
			skyNetManager.OnTick += OnLocalTickHandler;
		}

		public override void Dispose() 
		{ 
			if(skyNetManager != null)
			{
				skyNetManager.OnTick -= OnLocalTickHandler;
			}

			base.Dispose();
		}

		public override void InduceTick()
		{
			skyNetManager.ForceSynchroTickLocal();
		}

		private void OnLocalTickHandler()
		{
			// The null check skips forwarding when nothing has subscribed to OnTick.
			if(OnTick != null)
			{
				OnTick();
			}
		}

		protected override SimCommand ConvertNetToSim(Command netCommand)
		{
			// The payload bytes are loaded into a BlackSimCommandLogEntry, and the command it
			// wraps is returned.
			SimCommandLogEntry command = new BlackSimCommandLogEntry();
			
			Stream stream = new MemoryStream(netCommand.Data);
			BinaryReader reader = new BinaryReader(stream);
			if(!command.Load(reader, false))
			{
			}
			
			return command.command;
		}
	}
}
