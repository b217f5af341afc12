using System;
using System.Collections.Generic;

namespace GARLETOR.SkyNet
{
    /// <summary>
    /// The synchro of a networked match: commands are sent to the other peers as bytes, and the
    /// commands of this peer and those received from the others wait for the next tick.
    /// </summary>
    public abstract class SimSkyNetAdapter : ISimSynchro
    {
        protected SkyNetManager skyNetManager;
        private readonly List<SimCommand> receivedCommands = new List<SimCommand>();

        public Action OnTick { get; set; }

        protected SimSkyNetAdapter(SkyNetManager skyNetManager)
        {
            this.skyNetManager = skyNetManager;
            skyNetManager.OnCommandReceived += OnCommandReceivedHandler;
        }

        // The command runs here on the next tick and is sent to the other peers to run there.
        public void AddCommand(SimCommand command)
        {
            receivedCommands.Add(command);
            skyNetManager.SendCommand(command.ToBytes());
        }

        public abstract void InduceTick();

        public List<SimCommand> FetchCommands()
        {
            List<SimCommand> commands = new List<SimCommand>(receivedCommands);
            receivedCommands.Clear();
            return commands;
        }

        protected abstract SimCommand ConvertNetToSim(Command netCommand);

        private void OnCommandReceivedHandler(Command netCommand)
        {
            SimCommand command = ConvertNetToSim(netCommand);
            if (command != null)
            {
                receivedCommands.Add(command);
            }
        }

        public virtual void Dispose()
        {
            if (skyNetManager != null)
            {
                skyNetManager.OnCommandReceived -= OnCommandReceivedHandler;
            }
            OnTick = null;
            receivedCommands.Clear();
        }
    }
}
