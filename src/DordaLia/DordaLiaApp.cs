using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DordaLia
{
    /// <summary>
    /// The app's side of the native host: launch parameters, restart and exit.
    /// </summary>
    public static class DordaLiaApp
    {
        public enum RestartType
        {
            SCENE,
            UNITY,
            ERROR_POPUP
        }

        static Dictionary<string, string> s_LaunchParameters;
        static string s_Link;

        /// <summary>
        /// The parameters of the link the app was opened with (the query of the link the OS hands over, key=value pairs),
        /// until they are cleared; a new link brings its own.
        /// </summary>
        public static IDictionary<string, string> GetLaunchParameters()
        {
            string link = Application.absoluteURL ?? string.Empty;
            if (s_LaunchParameters == null || link != s_Link)
            {
                s_Link = link;
                s_LaunchParameters = new Dictionary<string, string>();
                int query = link.IndexOf('?');
                foreach (string pair in query < 0 ? new string[0] : link.Substring(query + 1).Split('&'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        s_LaunchParameters[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                    }
                }
            }
            return s_LaunchParameters;
        }

        public static void ClearLaunchParameters()
        {
            s_LaunchParameters = new Dictionary<string, string>();
        }

        public static RestartType GetRestartType()
        {
            return RestartType.SCENE;
        }

        public static void RestartUnity()
        {
            Debug.Log("DordaLiaApp: restarting");
            SceneManager.LoadScene(0);
        }

        public static void ExitUnity()
        {
            Application.Quit();
        }
    }
}
