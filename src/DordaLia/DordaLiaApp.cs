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

        /// <summary>
        /// The parameters the app was launched with (command-line arguments of the form key=value).
        /// </summary>
        public static IDictionary<string, string> GetLaunchParameters()
        {
            if (s_LaunchParameters == null)
            {
                s_LaunchParameters = new Dictionary<string, string>();
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 1; i < args.Length; i++)
                {
                    string arg = args[i].TrimStart('-');
                    int equals = arg.IndexOf('=');
                    if (equals > 0)
                    {
                        s_LaunchParameters[arg.Substring(0, equals)] = arg.Substring(equals + 1);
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
