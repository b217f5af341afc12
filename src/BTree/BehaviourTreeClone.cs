/*
 * Deep-copies a node and its subtree by recursion: each node clones itself and then receives
 * clones of its children in index order.
 */
namespace BTree
{
    public static class BehaviourTreeClone
    {
        /// <summary>
        /// Copies a node and all the nodes below it.
        /// </summary>
        public static BehaviourTreeNode Clone(BehaviourTreeNode node)
        {
            if (node == null)
            {
                return null;
            }

            BehaviourTreeNode clone = node.Clone();
            int count = node.GetChildNumber();
            for (int i = 0; i < count; i++)
            {
                BehaviourTreeNode child = Clone(node.GetChild(i));
                // A null child is dropped, so the copy can have fewer children than the source.
                if (child != null)
                {
                    clone.AddChild(child);
                }
            }
            return clone;
        }
    }
}
