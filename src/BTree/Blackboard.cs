/*
 * Entries are stored by integer id. The ids come from a static registry in which a name's id is
 * its position in the name list, so one name maps to the same id in every blackboard until
 * ResetKeyRegistry. Writers either register keys with a type or set values directly. Reads fall
 * back to the type's default instead of throwing. Entries move between blackboards either by full
 * replacement or by a merge that passes down only values that are set.
 */
using System;
using System.Collections.Generic;

namespace BTree
{
    /// <summary>
    /// Values by key for the nodes of a tree. Key names map to ids shared by all blackboards,
    /// so entries can be copied between the blackboards of a tree and its subtrees.
    /// </summary>
    public class Blackboard
    {
        /// <summary>
        /// The two collections mirror each other: s_KeyNames[id] is the name, and s_KeyIds[name] is
        /// that id.
        /// </summary>
        static readonly Dictionary<string, int> s_KeyIds = new Dictionary<string, int>();
        static readonly List<string> s_KeyNames = new List<string>();

        readonly Dictionary<int, BlackboardEntry> _entries = new Dictionary<int, BlackboardEntry>();

        public IDictionary<int, BlackboardEntry> Entries
        {
            get { return _entries; }
        }

        public static void ResetKeyRegistry()
        {
            // Entries already in a blackboard keep their ids, and new names then take ids again
            // from 0.
            s_KeyIds.Clear();
            s_KeyNames.Clear();
        }

        static int GetKeyId(string name)
        {
            // A null name is treated as the empty name and shares its id.
            name = name ?? string.Empty;

            int id;
            if (!s_KeyIds.TryGetValue(name, out id))
            {
                // With "a" and "b" registered as 0 and 1, a new "c" gets 2.
                id = s_KeyNames.Count;
                s_KeyNames.Add(name);
                s_KeyIds[name] = id;
            }
            return id;
        }

        public string GetRegistrationName(int key)
        {
            return key >= 0 && key < s_KeyNames.Count ? s_KeyNames[key] : null;
        }

        /// <summary>
        /// Makes the key known with its value type; an entry without a value until one is inserted.
        /// </summary>
        public int RegisterKey(string key, Type type)
        {
            int id = GetKeyId(key);

            BlackboardEntry entry;
            if (_entries.TryGetValue(id, out entry))
            {
                // An existing entry's type changes only for a specific type; null or object leaves
                // it as it is.
                if (type != null && type != typeof(object))
                {
                    entry.ValueType = type;
                }
            }
            else
            {
                // A new entry has no value yet, and a null type becomes object in BlackboardEntry.
                _entries[id] = new BlackboardEntry(type, null);
            }
            return id;
        }

        public int RegisterKey(BlackboardKey key, Type type)
        {
            return RegisterKey(key == null ? null : key.key, type);
        }

        public bool IsRegistered(string key)
        {
            int id;
            // True only when the name is known and this blackboard has an entry for it, even one
            // without a value.
            return s_KeyIds.TryGetValue(key ?? string.Empty, out id) && _entries.ContainsKey(id);
        }

        public void InsertEntry(int key, object value)
        {
            BlackboardEntry entry;
            if (_entries.TryGetValue(key, out entry))
            {
                // An existing entry keeps its declared type; only the value changes.
                entry.Value = value;
            }
            else
            {
                _entries[key] = new BlackboardEntry(value == null ? typeof(object) : value.GetType(), value);
            }
        }

        public void SetValue(string key, object value, Type type)
        {
            int id = GetKeyId(key);

            BlackboardEntry entry;
            if (_entries.TryGetValue(id, out entry))
            {
                entry.Value = value;
                // The given type replaces the entry's type only when the entry is untyped
                // (object).
                if (entry.ValueType == typeof(object) && type != null)
                {
                    entry.ValueType = type;
                }
            }
            else
            {
                _entries[id] = new BlackboardEntry(type, value);
            }
        }

        public T GetValue<T>(string key)
        {
            int id;
            BlackboardEntry entry;
            // Unknown names, missing entries and null values all give default(T).
            if (!s_KeyIds.TryGetValue(key ?? string.Empty, out id) || !_entries.TryGetValue(id, out entry) || entry.Value == null)
            {
                return default(T);
            }

            if (entry.Value is T)
            {
                return (T)entry.Value;
            }

            // A stored int 5 read as float converts to 5.0; a failed conversion, such as "abc"
            // read as int, falls through to the default.
            if (entry.Value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    return (T)Convert.ChangeType(entry.Value, typeof(T));
                }
                catch (Exception)
                {
                }
            }
            return default(T);
        }

        /// <summary>
        /// Makes 'to' a copy of 'from': the same keys with the same values.
        /// </summary>
        public static void Clone(Blackboard to, Blackboard from)
        {
            // Copying a blackboard onto itself is skipped, because clearing 'to' first would also
            // empty 'from'.
            if (to == null || from == null || to == from)
            {
                return;
            }

            // Entries of 'to' that 'from' lacks are removed.
            to._entries.Clear();
            foreach (KeyValuePair<int, BlackboardEntry> kvp in from._entries)
            {
                // Each entry is copied, so later writes to one blackboard leave the other
                // unchanged, though reference-type values are shared.
                to._entries[kvp.Key] = kvp.Value.Clone();
            }
        }

        /// <summary>
        /// Passes the context of 'from' down to 'to': every entry of 'from' that has a value is set in 'to'.
        /// </summary>
        public static void Cascade(Blackboard to, Blackboard from)
        {
            if (to == null || from == null || to == from)
            {
                return;
            }

            foreach (KeyValuePair<int, BlackboardEntry> kvp in from._entries)
            {
                BlackboardEntry entry;
                if (!to._entries.TryGetValue(kvp.Key, out entry))
                {
                    // A key that 'to' lacks is copied even without a value, so it becomes
                    // registered there.
                    to._entries[kvp.Key] = kvp.Value.Clone();
                }
                else if (kvp.Value.Value != null)
                {
                    // A key already in 'to' keeps its own type and is overwritten only by a
                    // non-null value; keys only 'to' has are kept.
                    entry.Value = kvp.Value.Value;
                }
            }
        }
    }
}
