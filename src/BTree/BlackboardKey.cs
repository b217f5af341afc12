using System;

namespace BTree
{
    /// <summary>
    /// Names a blackboard entry; nodes hold keys and the tree's blackboard holds the values.
    /// </summary>
    [Serializable]
    public class BlackboardKey
    {
        public string key;

        public BlackboardKey()
            : this(string.Empty)
        {
        }

        public BlackboardKey(string key)
        {
            this.key = key ?? string.Empty;
        }

        public BlackboardKey Clone()
        {
            return new BlackboardKey(key);
        }

        public override string ToString()
        {
            return key;
        }
    }
}
