/*
 * Advances a simulation state one fixed step at a time and connects it to commands, the command
 * log and event listeners. Tick points SimObject.simManager at this manager, raises OnTick, ticks
 * the state by kTickTime, advances the frame, and then sends the events buffered during the tick
 * before raising OnPostTick. External commands are logged with their frame unless a replay is
 * running. Objects are added and removed through the state before their OnAdded or OnRemoved
 * callback runs.
 */
using System;
using System.Collections.Generic;

namespace GARLETOR
{
    public abstract class SimManager
    {
        /// <summary>
        /// One thirtieth of a second per tick, in fixed point.
        /// </summary>
        public static readonly fpInt32 kTickTime = fpInt32.Fraction(1, 30);

        /// <summary>
        /// Counts the managers constructed since the last ResetStaticVariables.
        /// </summary>
        private static int activeManagers;

        protected SimState activeState;
        protected SimCommandLog commandLog;

        private readonly List<SimEvent> bufferedEvents = new List<SimEvent>();

        public bool replayActive;

        public event Action<List<SimEvent>> OnSimEvents;
        public event Action OnTick;
        public event Action OnPostTick;

        public ISimSynchro SimSynchro { get; set; }

        protected SimManager()
        {
            activeManagers++;
        }

        public Mono.Random Rng
        {
            get { return activeState.random; }
        }

        public int FrameIndex
        {
            get { return activeState != null ? activeState.CurrentFrame : 0; }
        }

        public static void ResetStaticVariables()
        {
            SimObject.simManager = null;
            activeManagers = 0;
        }

        protected abstract SimCommandLogEntry CreateLogEntry(ushort frameIndex, SimCommand command);

        public virtual void Tick()
        {
            SimObject.simManager = this;
            if (OnTick != null)
            {
                OnTick();
            }
            activeState.Tick(this, kTickTime);
            activeState.AdvanceFrame();
            SendBufferedEvents();
            if (OnPostTick != null)
            {
                OnPostTick();
            }
        }

        public void AddInternalCommand(SimCommand command)
        {
            activeState.AddInternalCommand(command);
        }

        public void LogCommand(SimCommand command)
        {
            // Only commands marked ISimCommandExternal are logged, so commands the sim makes
            // itself are not recorded.
            if (commandLog != null && command is ISimCommandExternal && !replayActive)
            {
                // Entries store the frame as a ushort, so later frames are clamped: frame 70000 is
                // logged as 65535.
                int frame = Math.Min(FrameIndex, ushort.MaxValue);
                commandLog.Add(CreateLogEntry((ushort)frame, command));
            }
        }

        public byte[] GetCommandLogData()
        {
            if (commandLog == null)
            {
                return new byte[0];
            }
            return commandLog.ToBytes();
        }

        public void AddSimEvent(SimEvent simEvent)
        {
            if (simEvent != null)
            {
                bufferedEvents.Add(simEvent);
            }
        }

        // Hands the events raised so far to the listeners, in the order they were raised.
        public void SendBufferedEvents()
        {
            if (bufferedEvents.Count == 0)
            {
                return;
            }
            // Copying and clearing before the callback lets listeners raise new events without
            // changing the list they are reading; those new events go out on the next send.
            List<SimEvent> events = new List<SimEvent>(bufferedEvents);
            bufferedEvents.Clear();
            if (OnSimEvents != null)
            {
                OnSimEvents(events);
            }
        }

        public virtual int AddObject(SimObject simObject)
        {
            // The state assigns the id, or keeps an id that is already set, before OnAdded runs,
            // so the callback can see it.
            int id = activeState.AddObject(simObject);
            simObject.OnAdded(this);
            return id;
        }

        public virtual void RemoveObject(SimObject simObject)
        {
            if (simObject == null)
            {
                return;
            }
            // The state only marks the object; it stays in the list until the end of the state's
            // next tick.
            activeState.RemoveObject(simObject);
            simObject.OnRemoved(this);
        }

        public SimObject GetObjectByID(int id)
        {
            return activeState.GetObjectById(id);
        }
    }
}
