/*
 * Extends List<T> with a cursor so that a list of behaviours can be walked while items are
 * removed. Remove and RemoveAll move the cursor back when an item before it goes, and MoveNext
 * advances it. Clone copies each behaviour along with the cursor. Remove, RemoveAll and Clear hide
 * the List methods rather than override them, so they adjust the cursor only when called through
 * this type.
 */
using System;
using System.Collections.Generic;

namespace Lornetro
{
    /// <summary>
    /// A list of behaviours walked one at a time. Items before the current one may be added or removed
    /// while the current one is processed; the walk keeps its place.
    /// </summary>
    public class SimBehaviourEnumerator<T> : List<T> where T : SimEventBehaviour
    {
        /// <summary>
        /// Starts at 0, and Current reads this[index]. MoveNext increments the cursor before its
        /// bounds check.
        /// </summary>
        private int index;

        public SimBehaviourEnumerator()
        {
        }

        public T Current
        {
            // An index out of range gives null instead of throwing, for example once the walk has
            // passed the end.
            get { return index >= 0 && index < Count ? this[index] : null; }
        }

        public bool MoveNext()
        {
            index++;
            return index < Count;
        }

        public void ResetIndex()
        {
            index = 0;
        }

        public int FindBehaviour(T behaviour)
        {
            return behaviour == null ? -1 : IndexOf(behaviour);
        }

        public new bool Remove(T behaviour)
        {
            int removedAt = IndexOf(behaviour);
            if (removedAt < 0)
            {
                return false;
            }
            RemoveAt(removedAt);
            // Example: with the cursor at 3, removing the item at 1 shifts the later items down,
            // so the cursor drops to 2 and still points at the same behaviour. Removing the
            // current item leaves the cursor on the item that followed it.
            if (removedAt < index)
            {
                index--;
            }
            return true;
        }

        public new int RemoveAll(Predicate<T> match)
        {
            int removed = 0;
            // Walks from the end so that RemoveAt does not shift items that have yet to be
            // checked.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (match(this[i]))
                {
                    RemoveAt(i);
                    if (i < index)
                    {
                        index--;
                    }
                    removed++;
                }
            }
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            // An empty list puts the cursor back at the start.
            index = 0;
        }

        public SimBehaviourEnumerator<T> Clone()
        {
            SimBehaviourEnumerator<T> clone = new SimBehaviourEnumerator<T>();
            for (int i = 0; i < Count; i++)
            {
                // Each behaviour is cloned on its own. The as T cast gives null if a Clone returns
                // some other type.
                clone.Add(this[i].Clone() as T);
            }
            clone.index = index;
            return clone;
        }
    }
}
