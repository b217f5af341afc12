/*
 * Something that happened in the sim, from a source object to a target object, with optional int
 * and string payloads; SimManager buffers these and hands them out after each tick.
 */
namespace GARLETOR
{
    public class SimEvent
    {
        public enum Type
        {
            None = 0,
            AgentTargeted = 1,
        }

        public int type;
        public SimObject source;
        public SimObject target;
        public int[] iData;
        public string[] stringData;

        public SimEvent(int type, SimObject source, SimObject target)
        {
            this.type = type;
            this.source = source;
            this.target = target;
        }

        public SimEvent(Type type, SimObject source, SimObject target)
            : this((int)type, source, target)
        {
        }

        public override string ToString()
        {
            // A missing source or target prints as -1.
            return string.Format("SimEvent {0} source {1} target {2}", type, source != null ? source.GetObjectId() : -1, target != null ? target.GetObjectId() : -1);
        }
    }
}
