/*
 * Base for the objects that live in a sim state, each with an id, a faction and a removed flag.
 * CloneForState has the subclass copy its own data against a new state and then copies the id,
 * faction and flag, so each copy keeps its identity.
 */
namespace GARLETOR
{
    public abstract class SimObject
    {
        // The manager whose state is being ticked, for objects that raise events without being handed it.
        public static SimManager simManager;

        public static void ResetStaticVariables()
        {
            simManager = null;
        }

        /// <summary>
        /// -1 means not yet added; SimState.AddObject then gives it the next free id.
        /// </summary>
        public int objectId = -1;
        public FactionType faction;

        public bool IsRemoved { get; set; }

        public SimObject()
        {
        }

        public int GetObjectId()
        {
            return objectId;
        }

        public void SetObjectId(int id)
        {
            objectId = id;
        }

        protected abstract SimObject Clone(SimState simState);

        public SimObject CloneForState(SimState simState)
        {
            SimObject clone = Clone(simState);
            clone.objectId = objectId;
            clone.faction = faction;
            clone.IsRemoved = IsRemoved;
            return clone;
        }

        public virtual void Tick()
        {
        }

        public virtual void OnAdded(SimManager simManager)
        {
        }

        public virtual void OnRemoved(SimManager simManager)
        {
        }
    }
}
