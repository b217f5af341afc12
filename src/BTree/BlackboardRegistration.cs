/*
 * Registers on a blackboard each key named by a node's BlackboardKey members, which it finds
 * through the reflection cache's entry for the node's runtime type. A null blackboard or node does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace BTree
{
    public static class BlackboardRegistration
    {
        /// <summary>
        /// Makes the blackboard know every key that the node's fields name.
        /// </summary>
        public static void RegisterNode(Blackboard blackboard, BehaviourTreeNode node)
        {
            if (blackboard == null || node == null)
            {
                return;
            }

            ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(node.GetType());
            foreach (ReflectionCache.MemberEntry memberEntry in typeEntry.members)
            {
                if (memberEntry.type != typeof(BlackboardKey))
                {
                    continue;
                }

                BlackboardKey key = memberEntry.GetValue(node) as BlackboardKey;
                // Null and empty keys are skipped, and a key that is already registered keeps its
                // existing registration rather than being registered again as object.
                if (key != null && !string.IsNullOrEmpty(key.key) && !blackboard.IsRegistered(key.key))
                {
                    blackboard.RegisterKey(key, typeof(object));
                }
            }
        }
    }
}
