/*
 * Holds one snapshot of the simulation: its objects, the queued external and internal commands,
 * the random generator and the frame counter. A tick runs the pre-object hook and pulls commands
 * from the synchro. It then runs the external commands, ticks each object and runs the internal
 * commands. Finally it drops finished commands and removed objects. The copy constructor builds a
 * separate state from cloned objects and commands. Hash reduces the subclass's JSON to 64 bits, so
 * states with equal JSON hash alike.
 */
using System.Collections.Generic;
using System.Text;

namespace GARLETOR
{
    public abstract class SimState
    {
        protected List<SimObject> simObjects = new List<SimObject>();
        protected List<SimCommand> pendingCommands = new List<SimCommand>();
        /// <summary>
        /// Filled by AddInternalCommand; unlike the commands fetched from the synchro, these are
        /// never logged.
        /// </summary>
        protected List<SimCommand> pendingCommandsInternal = new List<SimCommand>();

        /// <summary>
        /// The next id to hand out; AddObject keeps it above every id it has seen.
        /// </summary>
        private int nextObjectId;

        public Mono.Random random;

        public int CurrentFrame { get; private set; }

        protected SimState(int randomSeed, SimManager simManager)
        {
            random = new Mono.Random(randomSeed);
        }

        // Objects are cloned against this state so that references between them resolve to the copies.
        protected SimState(SimState source, SimManager simManager)
        {
            random = new Mono.Random(source.random);
            nextObjectId = source.nextObjectId;
            CurrentFrame = source.CurrentFrame;
            for (int i = 0; i < source.simObjects.Count; i++)
            {
                simObjects.Add(source.simObjects[i].CloneForState(this));
            }
            for (int i = 0; i < source.pendingCommands.Count; i++)
            {
                pendingCommands.Add(source.pendingCommands[i].CloneCommand());
            }
            for (int i = 0; i < source.pendingCommandsInternal.Count; i++)
            {
                pendingCommandsInternal.Add(source.pendingCommandsInternal[i].CloneCommand());
            }
        }

        public List<SimObject> SimObjects
        {
            get { return simObjects; }
        }

        /// <summary>
        /// Recomputed from ToJson on every read, so its cost grows with the size of the state.
        /// </summary>
        public ulong Hash
        {
            get { return ComputeHash(ToJson()); }
        }

        public static ulong ComputeHash(string text)
        {
            // FNV-1a, 64 bit.
            ulong hash = 14695981039346656037UL;
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            for (int i = 0; i < bytes.Length; i++)
            {
                hash ^= bytes[i];
                hash *= 1099511628211UL;
            }
            return hash;
        }

        public virtual void PreObjectTick(SimManager simManager, fpInt32 tickTime)
        {
        }

        /// <summary>
        /// External commands run before the objects tick, so their effects apply in the same frame.
        /// Internal commands that objects queue during their Tick run afterwards in this same tick.
        /// </summary>
        public virtual void Tick(SimManager simManager, fpInt32 tickTime)
        {
            PreObjectTick(simManager, tickTime);
            FetchSynchroCommands(simManager);
            RunCommands(simManager, pendingCommands, tickTime);
            for (int i = 0; i < simObjects.Count; i++)
            {
                simObjects[i].Tick();
            }
            RunCommands(simManager, pendingCommandsInternal, tickTime);
            // Finished commands are removed only after both runs, so the lists keep their indexes
            // while running; commands added during a run stay unfinished and run on the next tick.
            ClearFinishedCommands(pendingCommandsInternal);
            ClearFinishedCommands(pendingCommands);
            // Objects marked by RemoveObject during the tick stay until this point, but
            // GetObjectById already skips them.
            ClearRemovedObjects();
        }

        public void AdvanceFrame()
        {
            CurrentFrame++;
        }

        protected void FetchSynchroCommands(SimManager simManager)
        {
            if (simManager.SimSynchro == null)
            {
                return;
            }
            List<SimCommand> commands = simManager.SimSynchro.FetchCommands();
            for (int i = 0; i < commands.Count; i++)
            {
                pendingCommands.Add(commands[i]);
                simManager.LogCommand(commands[i]);
            }
        }

        // Commands added while running (by other commands) wait in the list for the next run.
        protected void RunCommands(SimManager simManager, List<SimCommand> commands, fpInt32 tickTime)
        {
            // The count is taken once. If there are 3 commands and the second adds one, the loop
            // runs only indexes 0 to 2, and the new command waits.
            int count = commands.Count;
            for (int i = 0; i < count; i++)
            {
                SimCommand command = commands[i];
                if (!command.IsFinished)
                {
                    // The flag is set before Run, so a command that sets IsFinished back to false
                    // inside Run stays queued and runs again on the next tick.
                    command.IsFinished = true;
                    command.Run(simManager);
                }
            }
        }

        protected void ClearFinishedCommands(List<SimCommand> commands)
        {
            commands.RemoveAll(c => c.IsFinished);
        }

        protected void ClearRemovedObjects()
        {
            simObjects.RemoveAll(o => o.IsRemoved);
        }

        public void AddInternalCommand(SimCommand command)
        {
            pendingCommandsInternal.Add(command);
        }

        public int AddObject(SimObject simObject)
        {
            // For example, with ids 0 and 1 given out, nextObjectId is 2. Adding an object with a
            // preset id of 5 moves it to 6, so the next object without an id gets 6.
            if (simObject.GetObjectId() < 0)
            {
                simObject.SetObjectId(nextObjectId++);
            }
            else if (simObject.GetObjectId() >= nextObjectId)
            {
                nextObjectId = simObject.GetObjectId() + 1;
            }
            // Clearing the flag lets an object removed earlier be added again.
            simObject.IsRemoved = false;
            simObjects.Add(simObject);
            return simObject.GetObjectId();
        }

        public void RemoveObject(SimObject simObject)
        {
            if (simObject != null)
            {
                simObject.IsRemoved = true;
            }
        }

        public SimObject GetObjectById(int id)
        {
            for (int i = 0; i < simObjects.Count; i++)
            {
                // Marked objects are skipped even before ClearRemovedObjects drops them; if
                // several objects share an id, the first one not marked removed is returned.
                if (simObjects[i].GetObjectId() == id && !simObjects[i].IsRemoved)
                {
                    return simObjects[i];
                }
            }
            return null;
        }

        public abstract string ToJson();
    }
}
