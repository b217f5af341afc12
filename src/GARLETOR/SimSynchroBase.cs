/*
 * FetchCommands returns a copy of the queued commands and empties the queue, so each command is
 * handed out once, in the order it was added. Dispose drops the callback and any queued commands.
 */
using System;
using System.Collections.Generic;

namespace GARLETOR
{
    // Local synchro: commands wait here until the next tick, which is induced by the caller.
    public class SimSynchroBase : ISimSynchro
    {
        protected List<SimCommand> commands = new List<SimCommand>();

        public Action OnTick { get; set; }

        public virtual void AddCommand(SimCommand command)
        {
            commands.Add(command);
        }

        public virtual void InduceTick()
        {
            // With no OnTick set, inducing a tick does nothing.
            if (OnTick != null)
            {
                OnTick();
            }
        }

        public virtual List<SimCommand> FetchCommands()
        {
            List<SimCommand> fetched = new List<SimCommand>(commands);
            commands.Clear();
            return fetched;
        }

        public virtual void Dispose()
        {
            OnTick = null;
            commands.Clear();
        }
    }
}
