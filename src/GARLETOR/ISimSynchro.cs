/*
 * Contract between the sim and its command source: commands go in through AddCommand and are
 * pulled through FetchCommands on each tick.
 */
using System;
using System.Collections.Generic;

namespace GARLETOR
{
    public interface ISimSynchro : IDisposable
    {
        Action OnTick { get; set; }

        void AddCommand(SimCommand command);

        void InduceTick();

        List<SimCommand> FetchCommands();
    }
}
