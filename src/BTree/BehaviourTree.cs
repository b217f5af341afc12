/*
 * Holds a root node and a blackboard. The copy constructor deep-copies both: each blackboard entry
 * is cloned, and each node from the root down is cloned through BehaviourTreeClone. Blackboard
 * reads and writes go through a BlackboardKey, whose name the static key registry maps to an id.
 */
namespace BTree
{
    /// <summary>
    /// A tree of nodes and the blackboard they share. Each Tick runs the root, which runs its children.
    /// </summary>
    public class BehaviourTree : BehaviourTreeInternal.BehaviourTreeElement
    {
        public BehaviourTree()
        {
            Blackboard = new Blackboard();
        }

        public BehaviourTree(BehaviourTree source)
            : this()
        {
            if (source == null)
            {
                return;
            }

            Blackboard.Clone(Blackboard, source.Blackboard);
            Root = source.Root == null ? null : BehaviourTreeClone.Clone(source.Root);
        }

        public BehaviourTreeNode Root { get; set; }

        public Blackboard Blackboard { get; set; }

        public virtual BehaviourTree Clone()
        {
            return new BehaviourTree(this);
        }

        public STATUS Tick()
        {
            if (Root == null)
            {
                // A tree without a root reports failure instead of throwing.
                return STATUS.STATE_FAILED;
            }

            return Root.Tick(this);
        }

        public T GetBlackboardValue<T>(BlackboardKey key)
        {
            if (key == null || Blackboard == null)
            {
                // A null key or blackboard gives the type's default.
                return default(T);
            }

            return Blackboard.GetValue<T>(key.key);
        }

        public void SetBlackboardEntry(BlackboardKey key, object value)
        {
            if (key == null || Blackboard == null)
            {
                return;
            }

            // A null value is stored with type object, so a later typed set can still fix the
            // type.
            Blackboard.SetValue(key.key, value, value == null ? typeof(object) : value.GetType());
        }

        public void SetBlackboardEntryByType<T>(BlackboardKey key, T value)
        {
            if (key == null || Blackboard == null)
            {
                return;
            }

            Blackboard.SetValue(key.key, value, typeof(T));
        }

        public static void ResetStaticVariables()
        {
            // The key registry is static and shared, so this clears the ids of every blackboard.
            Blackboard.ResetKeyRegistry();
        }
    }
}
