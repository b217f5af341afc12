/*
 * Keeps key-value text properties in memory and writes all of them as key=value lines to a file in
 * the app's persistent data folder. Until StartThreadPersistence runs, each WriteProperty flushes
 * at once on the calling thread; after that, a background thread flushes once a second. A dirty
 * flag, guarded by the same lock as the dictionary, means a flush writes only when something has
 * changed.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace DordaLia
{
    /// <summary>
    /// Keeps properties (key, text value) in a file of the persistent data folder; once its thread is started,
    /// changed properties are written out in the background.
    /// </summary>
    public class PersistenceManager : Singleton<PersistenceManager>
    {
        const string k_FileName = "persistence.properties";
        const int k_WriteIntervalMilliseconds = 1000;

        readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        readonly object _lock = new object();
        bool _dirty;
        Thread _thread;
        string _path;

        public static void ResetStaticVariables()
        {
            Singleton<PersistenceManager>.SingletonResetStaticVariables();
        }

        public void WriteProperty(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            lock (_lock)
            {
                _properties[key] = value;
                _dirty = true;
            }

            // Without the background thread nothing else would save the change, so it is written
            // synchronously here.
            if (_thread == null)
            {
                Flush();
            }
        }

        public void StartThreadPersistence()
        {
            if (_thread != null)
            {
                return;
            }

            // The path is resolved once before the thread starts, and every later Flush reuses it.
            _path = Path.Combine(Application.persistentDataPath, k_FileName);
            _thread = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(k_WriteIntervalMilliseconds);
                    Flush();
                }
            });
            _thread.IsBackground = true;
            _thread.Name = "PersistenceManager";
            _thread.Start();
        }

        void Flush()
        {
            StringBuilder text = new StringBuilder();
            lock (_lock)
            {
                if (!_dirty)
                {
                    return;
                }
                foreach (KeyValuePair<string, string> kvp in _properties)
                {
                    // Newlines in keys become spaces and newlines in values become a literal
                    // backslash-n, so each property stays on one line; a null value is written as
                    // empty.
                    text.Append(kvp.Key.Replace("\n", " ")).Append('=').Append((kvp.Value ?? string.Empty).Replace("\n", "\\n")).Append('\n');
                }
                _dirty = false;
            }

            // The file is written outside the lock from the text snapshot, so WriteProperty never
            // waits on disk I/O.
            try
            {
                File.WriteAllText(_path ?? Path.Combine(Application.persistentDataPath, k_FileName), text.ToString());
            }
            catch (IOException e)
            {
                Debug.LogWarning("PersistenceManager: " + e.Message);
            }
        }
    }
}
